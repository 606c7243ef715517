/*
 * After a plain Level.Start the protagonist must be AgentCarcass with Body and Mask meshes. Every
 * bone those meshes use must lie in the carcass hierarchy, inactive objects included.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void StartLoadsTheEquippedSkinsCarcassHoldingItsMeshesOnItsBones()
	{
		var protagonist = Level.Start().player.Protagonist;

		Assert.Equal("AgentCarcass", protagonist.name);
		var carcassBones = protagonist.GetComponentsInChildren<Transform>(true);
		var meshes = protagonist.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		Assert.Equal(new[] { "Body", "Mask" }, meshes.Select(mesh => mesh.name));
		Assert.All(meshes.SelectMany(mesh => mesh.bones), bone => Assert.Contains(bone, carcassBones));
	}
}
