/*
 * Moves the player's unit from node to node. ChangeNode sends a start message, plays a step sound,
 * snaps the unit onto the node and then sends a finish message.
 */
namespace Zenmetor.ContractKiller3
{
	public class PlayerController
	{
		public PlayerUnit Protagonist { get; private set; }
		public PlayerNode CurrentNode { get; private set; }
		public PlayerSounds Sounds { get; private set; }

		public PlayerController(PlayerUnit protagonist)
		{
			Protagonist = protagonist;
			Sounds = new PlayerSounds();
			Sounds.Init();
		}

		public bool PlayerCanChangeNode(PlayerNode node)
		{
			return !node.blocked && CurrentNode != null && CurrentNode.Links.Exists(link => link.LinkedNode == node);
		}

		public bool ChangeNode(PlayerNode targetNode)
		{
			// With no current node yet, the link check is skipped, so the first node may be any
			// node, even a blocked one.
			if (CurrentNode != null && !PlayerCanChangeNode(targetNode))
				return false;
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Send(targetNode);
			Sounds.Play(PlayerSounds.Sound.Step);
			CurrentNode = targetNode;
			Protagonist.transform.position = targetNode.transform.position;
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(targetNode);
			return true;
		}
	}
}
