/*
 * Instantiates map, clan rank and trap UI prefabs and checks what they show. A marker tracks a
 * world point through a camera, and hex views are chosen by cell type. Rank sprites and rank
 * layers are kept, replaced or removed, and depth is reset. Cell labels are built from
 * coordinates. Widget loads a prefab from the UI folder and returns the requested component.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.ContractKiller3.Model.Players;
using Zenmetor.UINavigation;

public class WidgetTests : SceneTest
{
	static T Widget<T>(string prefab) => Utils.LoadAndInstantiate("UI/" + prefab).GetComponent<T>();

	[Fact]
	public void EntranceMarkerFollowsTheEntranceUntilDeactivated()
	{
		var camera = new GameObject("PreviewCamera").AddComponent<Camera>();
		var entrance = new GameObject("Entrance").transform;
		// The new camera sits at the origin facing +Z, so an entrance at z 10 projects to the
		// centre and local x is 0. Moving the entrance 2 to the right pushes x past 100, and a
		// point at -2 after re-Init pulls it below -100.
		entrance.position = new Vector3(0, 0, 10);
		var marker = Widget<MapPreviewEntranceMarker>("MapPreviewEntranceMarker");
		marker.Init(entrance, camera);
		EngineLoop.RunFrame();
		Assert.Equal(0, marker.transform.localPosition.x, 3);
		entrance.position = new Vector3(2, 0, 10);
		EngineLoop.RunFrame();
		Assert.True(marker.transform.localPosition.x > 100);

		marker.gameObject.SetActive(false);
		// Deactivating clears the follow target, so Init is called again after reactivation.
		Assert.Null(marker.GetComponent<FollowTransform>().target);
		var other = new GameObject("Other").transform;
		other.position = new Vector3(-2, 0, 10);
		marker.gameObject.SetActive(true);
		marker.Init(other, camera);
		EngineLoop.RunFrame();
		Assert.True(marker.transform.localPosition.x < -100);
	}

	[Fact]
	public void MapPreviewHexShowsTheEntranceViewOnlyForEntrances()
	{
		var hex = Widget<MapPreviewHex>("MapPreviewHex");
		hex.Init(new ClanWarFieldCellRef { type = CellType.Entrance });
		Assert.True(hex.entranceView.activeSelf && !hex.defaultView.activeSelf);
		hex.Init(new ClanWarFieldCellRef { type = CellType.Default });
		Assert.True(!hex.entranceView.activeSelf && hex.defaultView.activeSelf);
	}

	[Fact]
	public void RankIconShowsEachRanksSprite()
	{
		var icon = Widget<RankIcon>("RankIcon");
		icon.Init(ClanMemberState.Rank.Officer);
		Assert.Equal("cell_rang_icon_officer", icon.GetComponent<UISprite>().spriteName);
		icon.Init(ClanMemberState.Rank.ClanLeader);
		Assert.Equal("cell_rang_icon_leader", icon.uiSprite.spriteName);
		icon.Init(ClanMemberState.Rank.Member);
		Assert.Equal("cell_rang_icon_member", icon.uiSprite.spriteName);
	}

	[Fact]
	public void RankLayersShowKeepReplaceAndHide()
	{
		var parent = new GameObject("Parent").AddComponent<UIWidget>();
		var layers = new RankLayers { memberPrefab = "UI/RankLayerMember", officerPrefab = "UI/RankLayerOfficer" };
		layers.Show(ClanMemberState.Rank.Member, parent.transform);
		var member = layers.currentLayer;
		Assert.Equal("RankLayerMember", member.name);
		Assert.Same(parent, member.cellName.GetComponent<UILabel>().parent);
		layers.Show(ClanMemberState.Rank.Member, parent.transform);
		// Showing the same rank keeps the layer; a different rank replaces it, and the old one is
		// gone after a frame.
		Assert.Same(member, layers.currentLayer);
		layers.Show(ClanMemberState.Rank.Officer, parent.transform);
		EngineLoop.RunFrame();
		Assert.Equal("RankLayerOfficer", parent.transform.GetChild(0).name);
		Assert.Equal(1, parent.transform.childCount);
		layers.Show(ClanMemberState.Rank.ClanLeader, parent.transform);
		// No prefab is set for ClanLeader, and showing it leaves currentLayer null.
		Assert.Null(layers.currentLayer);
		layers.Show(ClanMemberState.Rank.Officer, parent.transform);
		layers.Hide();
		EngineLoop.RunFrame();
		Assert.Equal(0, parent.transform.childCount);
	}

	[Fact]
	public void RankLayerViewResetDepthUndoesTheTally()
	{
		var view = Widget<RankLayerView>("RankLayerMember");
		NGUITools.AdjustDepth(view.gameObject, 5);
		// The registered 3 and 2 add up to the 5 applied, and after ResetDepth the widgets must be
		// at depths 1 and 2.
		view.RegisterAdjustedDepth(3);
		view.RegisterAdjustedDepth(2);
		view.ResetDepth();
		Assert.Equal(new[] { 1, 2 }, view.GetComponentsInChildren<UIWidget>().Select(w => w.depth));
	}

	[Fact]
	public void TrapsEditHexLayerShowsTheNameOnlyWhenGiven()
	{
		var layer = Widget<TrapsEditHexLayer>("TrapsEditHexLayer");
		Assert.False(layer.name.gameObject.activeSelf || layer.nameBG.gameObject.activeSelf);
		Assert.Equal("", layer.cellName.nonLocalizedText);
		layer.border.color = new Color(0, 1, 0);
		// Init with a name shows the name and its background and copies the border colour to the
		// background. Coord(0, 2) becomes A3: the first coordinate is a letter and the second a
		// one-based number, as Coord(1, 0) gives B1 below.
		layer.Init(null, "Viper", new Coord(0, 2));
		Assert.True(layer.name.gameObject.activeSelf && layer.nameBG.gameObject.activeSelf);
		Assert.Equal("Viper", layer.name.nonLocalizedText);
		Assert.Equal(new Color(0, 1, 0), layer.nameBG.color);
		Assert.Equal("A3", layer.cellName.nonLocalizedText);
	}

	[Fact]
	public void WinHexShowsTheRankLayerOrTheEmptyViewWithTheCellNumber()
	{
		var status = Widget<WinHexCellVisualStatus>("WinHexCellVisualStatus");
		status.InitCoord(new Coord(1, 0));
		status.SetDefender(new ClanWarPlayer { rank = ClanMemberState.Rank.Officer });
		Assert.True(status.nonEmpty.activeSelf && !status.empty.activeSelf);
		Assert.Equal("B1", status.rankLayers.currentLayer.cellName.nonLocalizedText);

		// With no defender the empty view shows instead and the rank layer is gone after a frame,
		// while the empty view keeps the cell name.
		status.SetDefender(null);
		EngineLoop.RunFrame();
		Assert.True(!status.nonEmpty.activeSelf && status.empty.activeSelf);
		Assert.Null(status.rankLayers.currentLayer);
		Assert.Equal("B1", status.empty.GetComponentInChildren<LabelLocalization>().nonLocalizedText);
	}
}
