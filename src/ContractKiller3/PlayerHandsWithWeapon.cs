/*
 * Finds the camera mount dummy by name under this transform on Awake and, in Start, points an
 * optional CharacterLightDataCollector on the same object at the protagonist.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerHandsWithWeapon : MonoBehaviour
    {
        public Transform HandsSkeletonRoot;
        public string CameraMountDummyName;
        public float LatencyCoeff = 5f;

        public Transform CameraMountTransform { get; private set; }

        private void Awake()
        {
            CameraMountTransform = transform.FindChildTransform(CameraMountDummyName);
        }

        private void Start()
        {
            // Skipped when the object has no collector component.
            if (GetComponent<CharacterLightDataCollector>() != null)
            {
                GetComponent<CharacterLightDataCollector>().SetAffectedUnit(GameplayController.PlayerController.Protagonist);
            }
        }

    }
}
