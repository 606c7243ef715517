/*
 * Builds the player's unit from the equipped body skin. The skin reference supplies a carcass
 * prefab and a renderer prefab, and the renderer is bound to the carcass bones. The renderer
 * instance is destroyed once its bones are replaced, and the carcass's PlayerUnit is returned.
 * Voiceover is set up for the same skin before anything is instantiated.
 */
using UnityEngine;
using Zenmetor.KillerEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static class PlayerLoader
    {
        public static PlayerUnit LoadPlayer()
        {
            var id = Env.play.rules.gameState.Inventory.GetEquippedBodySkin();
            var skinRef = Env.play.reference.Get<PlayerBodySkinRef>(id);
            Env.voiceover.InitForSkin(skinRef);
            var playerCarcass = Utils.LoadAndInstantiate(skinRef.carcassPrefab);
            var rendererGO = Utils.LoadAndInstantiate(skinRef.rendererPrefab);
            BonesReplacer.ReplaceBones(rendererGO, playerCarcass, BonesReplacer.GetBonesMap(playerCarcass));
            var realLightSetup = playerCarcass.GetComponent<CharacterRealLightSetup>();
            var transparencyController = playerCarcass.GetComponent<TransparencyController>();
            // Materials are gathered only if the carcass has a lighting or transparency component.
            // Each present component receives every skinned renderer's shared materials, inactive
            // renderers included, and its Init runs only after all are added.
            if (realLightSetup != null || transparencyController != null)
            {
                var skinnedMeshRenderers = playerCarcass.GetComponentsInChildren<SkinnedMeshRenderer>(true);
                foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
                {
                    if (realLightSetup != null)
                        realLightSetup.RealLightsMaterials.AddArray(skinnedMeshRenderer.sharedMaterials);
                    if (transparencyController != null)
                        transparencyController.Materials.AddArray(skinnedMeshRenderer.sharedMaterials);
                }

                if (realLightSetup != null)
                    realLightSetup.Init();
                if (transparencyController != null)
                    transparencyController.Init();
            }

            Object.Destroy(rendererGO);
            return playerCarcass.GetComponent<PlayerUnit>();
        }
    }
}
