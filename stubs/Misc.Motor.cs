// Stand-in for the character-motor library the game uses: the motor's capsule and grounding.
using UnityEngine;

namespace KinematicCharacterController
{
    public struct CharacterGroundingReport
    {
        public bool IsStableOnGround;
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule => GetComponent<CapsuleCollider>();
        public bool playerCharacter;
        /// <summary>
        /// Here a body counts as grounded at height zero or below, while the real motor finds
        /// ground with collision sweeps.
        /// </summary>
        public CharacterGroundingReport GroundingStatus
            => new CharacterGroundingReport { IsStableOnGround = transform.position.y <= 0.001f };
        public void ForceUnground(float time = 0.1f)
        {
            if (transform.position.y <= 0.001f) transform.position += new Vector3(0, 0.01f, 0);
        }
        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            var c = Capsule;
            c.radius = radius;
            c.height = height;
            c.center = new Vector3(0, yOffset + height / 2, 0);
        }
    }
}
