/*
 * Rebinds the skinned meshes of one model to another model's skeleton by collecting bones by name,
 * then reparents the meshes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.KillerEngine
{
	public static class BonesReplacer
	{
		public static Dictionary<string, Transform> GetBonesMap(GameObject carcass)
		{
			var bonesMap = new Dictionary<string, Transform>();
			foreach (var bone in carcass.GetComponentsInChildren<Transform>(true))
				bonesMap[bone.name] = bone;
			return bonesMap;
		}

		public static void ReplaceBones(GameObject renderer, GameObject carcass, Dictionary<string, Transform> bonesMap)
		{
			foreach (var skinnedMesh in renderer.GetComponentsInChildren<SkinnedMeshRenderer>(true))
			{
				for (int i = 0; i < skinnedMesh.bones.Length; ++i)
					skinnedMesh.bones[i] = bonesMap[skinnedMesh.bones[i].name];
				skinnedMesh.transform.parent = carcass.transform;
			}
		}
	}
}
