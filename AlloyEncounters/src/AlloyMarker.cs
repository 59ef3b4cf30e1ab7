/*
 * Unity component that tags a game object with one of four kinds and three boolean flags, holding
 * data only.
 */
using UnityEngine;

namespace AlloyEncounters
{
    public class AlloyMarker : MonoBehaviour
    {
        public enum Kind { Stage2Hunter, SirenHunter, ConduitHunter, WorshipUnit }
        public Kind kind;
        public bool invulnerable;
        public bool statsApplied;
        public bool dropsGiven;
    }
}
