/*
 * Start builds everything in code. It creates the scene objects first, then adds the
 * GameplayController. Unity runs its Awake as the component is added, which fills the static
 * PlayerController that is read straight after. One frame runs before the protagonist is put in
 * the room and sent to NodeA, and another runs after, so callers get a level that has been through
 * both frames.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

// What a level scene holds for the game's start: a main camera, a room with two enemies on
// frontlines, three linked player nodes, and the object the host adds GameplayController to.
public class Level
{
	public Camera camera;
	public Room room;
	public Unit[] enemies;
	public PlayerNode[] nodes;
	public PlayerController player;

	public static Level Start()
	{
		var level = new Level();
		level.camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		level.room = new GameObject("Room").AddComponent<Room>();
		level.room.consumables.Add(CountableItemType.sticky_grenade);
		level.room.consumables.Add(CountableItemType.knife);
		level.enemies = new Unit[2];
		for (int i = 0; i < 2; ++i)
		{
			level.enemies[i] = new GameObject("Enemy" + (i + 1)).AddComponent<Unit>();
			// Enemy1 stands at (-2, 0, 10) on frontline 2, and Enemy2 stands at (2, 0, 15) on
			// frontline 4.
			level.enemies[i].transform.position = new Vector3(4 * i - 2, 0, 10 + 5 * i);
			level.enemies[i].frontline = 2 + 2 * i;
			level.room.UnitController.Units.Add(level.enemies[i]);
		}
		level.nodes = new PlayerNode[3];
		for (int i = 0; i < 3; ++i)
		{
			level.nodes[i] = new GameObject("Node" + (char)('A' + i)).AddComponent<PlayerNode>();
			level.nodes[i].transform.position = new Vector3(3 * i, 0, 0);
			// NodeA, NodeB and NodeC sit 3 units apart along x, on frontlines 1, 2 and 3.
			level.nodes[i].Frontline = 1 + i;
		}
		Link(level.nodes[0], level.nodes[1]);
		Link(level.nodes[0], level.nodes[2]);
		Link(level.nodes[1], level.nodes[2]);

		new GameObject("Gameplay").AddComponent<GameplayController>();
		level.player = GameplayController.PlayerController;
		EngineLoop.RunFrame();
		level.player.Protagonist.roomBehaviour.CurrentRoom = level.room;
		level.player.ChangeNode(level.nodes[0]);
		EngineLoop.RunFrame();
		return level;
	}

	static void Link(PlayerNode a, PlayerNode b)
	{
		// Links are added in both directions with no duplicate check, so linking the same pair
		// twice lists each node twice.
		a.Links.Add(new PlayerNode.Link { LinkedNode = b });
		b.Links.Add(new PlayerNode.Link { LinkedNode = a });
	}
}
