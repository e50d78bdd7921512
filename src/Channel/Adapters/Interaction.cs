/*
 * Bundles one input contact's id, position, position delta and phase as a value type; ToString
 * prints the id, position and phase but not the delta.
 */
namespace Channel.Adapters
{
    using UnityEngine;

    /// <summary>
    /// An abstracted interpretation of user input.
    /// </summary>
    public struct Interaction
    {
        public int id;
        public Vector2 position;
        public Vector2 deltaPosition;
        public InteractionPhase phase;

        public override string ToString()
        {
            return $"interaction #{this.id} at {this.position} in phase {this.phase}";
        }
    }
}
