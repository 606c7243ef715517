/*
 * Spawns the first-person hands model under this object and makes its rotation trail the camera
 * mount with a spring lag. Awake instantiates the model and finds the camera and weapon mount
 * dummies inside it. Each LateUpdate eases a stored rotation toward the direction opposite the
 * mount's forward and writes it to the model. This happens only while LatencyCoeff is above
 * float.Epsilon and until Mute sets the flag, which nothing in this class clears.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerHands : MonoBehaviour
    {
        public GameObject PlayerHandsModel;
        public string CameraMountDummyName;
        public string WeaponMountDummyName;
        public float LatencyCoeff = 5f;

        public Transform CameraMountTransform { get; private set; }
        public Transform WeaponMountTransform { get; private set; }
        public new Animation Animation { get; private set; }
        public GameObject HandsGameObject { get; private set; }

        private GameObject _handsGO;
        private bool _muted;

        // smoothing vars
        private Quaternion _prevRot;
        private Vector3 _prevTarget;

        private void Awake()
        {
            var handsModelInstance = (GameObject)Instantiate(PlayerHandsModel, Vector3.zero, Quaternion.identity);
            handsModelInstance.transform.parent = transform;
            _handsGO = handsModelInstance;
            HandsGameObject = handsModelInstance;
            CameraMountTransform = handsModelInstance.transform.FindChildTransform(CameraMountDummyName);
            // Reparented to this object because, if it stayed inside the model, writing the
            // smoothed rotation would also turn the mount that the target rotation is read from.
            CameraMountTransform.parent = transform;
            WeaponMountTransform = handsModelInstance.transform.FindChildTransform(WeaponMountDummyName);
            Animation = handsModelInstance.animation;
        }

        private void Start()
        {
            if (GetComponent<CharacterLightDataCollector>() != null)
            {
                GetComponent<CharacterLightDataCollector>().SetAffectedUnit(GameplayController.PlayerController.Protagonist);
            }

            _prevRot = _handsGO.transform.rotation;
        }

        private void LateUpdate()
        {
            if (_muted)
                return;

            if (LatencyCoeff > float.Epsilon)
            {
                var targetRot = Quaternion.LookRotation(-CameraMountTransform.forward);
                // Delta time raised to the power 0.7, so 0.016 s becomes about 0.055; SpringLerp
                // takes this together with LatencyCoeff as the spring strength.
                var dt = Mathf.Pow(Time.smoothDeltaTime, 0.7f);
                _prevRot = NGUIMath.SpringLerp(_prevRot, targetRot, LatencyCoeff, dt);
                _handsGO.transform.rotation = _prevRot;
            }
        }

        public void Mute()
        {
            _muted = true;
        }
    }
}
