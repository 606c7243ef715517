/*
 * Marks the nodes the player can move to from the current node, using a fixed pool of mark
 * objects. Awake preloads the pool hidden. When a node change finishes, all marks return to the
 * pool and one is bound to each link of the new node. LateUpdate then sets each bound mark's
 * state, while HUD messages and SetMarksVisible set a flag that hides the marks and pauses that
 * refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerNodeMarks : MonoBehaviour,
        MessagePlayerNodeChangeStarted.ISubscriber,
        MessagePlayerNodeChangeFinished.ISubscriber,
        MessageHUDState.ISubscriber
    {
        private const string MARKS_HOLDER_NAME = "TouchableMarks";
        private const string MARK_OBJECT_PREFAB_PATH = "Units/Prefabs/PlayerNodeMarkAnim";
        private const string MARK_OBJECT_NAME_TEMPLATE = "{0}_mark";
        /// <summary>
        /// Pool size: a node with more links than this would index an empty free list in
        /// OnPlayerNodeChangeFinished.
        /// </summary>
        private const int MAX_NODE_LINKS_COUNT = 5;

        private PlayerController _playerController;
        /// <summary>
        /// Marks currently bound to a neighbour node; ClearAllMarks moves them back to _freeMarks.
        /// </summary>
        private Dictionary<PlayerNode, PlayerNodeMark> _nodeMarks = new Dictionary<PlayerNode, PlayerNodeMark>();
        private List<PlayerNodeMark> _freeMarks = new List<PlayerNodeMark>();
        private bool _hideAllMarks = false;
        bool _hideAllMarksInZoom;

        private void Awake()
        {
            for (int i = 0; i < MAX_NODE_LINKS_COUNT; ++i)
            {
                var mark = LoadMark();
                mark.transform.parent = transform;
                mark.Hide();
                _freeMarks.Add(mark);
            }

            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
            _playerController = GameplayController.PlayerController;
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
            _nodeMarks.Clear();
        }

        public static void Create(GameObject holder)
        {
            var go = new GameObject(MARKS_HOLDER_NAME);
            go.AddComponent<PlayerNodeMarks>();
            go.transform.parent = holder.transform;
        }

        public void LateUpdate()
        {
            if (_hideAllMarks)
                return;

            foreach (var nodeMark in _nodeMarks)
            {
                // A node the player cannot move to is Blocked. Otherwise it is Danger when the
                // protagonist's current room reports any enemy on that node's frontline, and Safe
                // when the count is 0.
                if (_playerController.PlayerCanChangeNode(nodeMark.Key))
                {
                    var frontline = nodeMark.Key.Frontline;
                    if (_playerController.Protagonist.roomBehaviour.CurrentRoom.FrontlineController.EnemiesCountOnFrontline(frontline) > 0)
                    {
                        nodeMark.Value.SetState(PlayerNodeMark.CoverState.Danger);
                    }
                    else
                    {
                        nodeMark.Value.SetState(PlayerNodeMark.CoverState.Safe);
                    }
                }
                else
                {
                    nodeMark.Value.SetState(PlayerNodeMark.CoverState.Blocked);
                }
            }
        }

        public void OnPlayerNodeChangeStarted(PlayerNode targetNode)
        {
        }

        /// <summary>
        /// Returns every bound mark to the pool, then takes marks from the front of the free list,
        /// one per link, and sets each up for its linked node; LateUpdate assigns their state.
        /// </summary>
        public void OnPlayerNodeChangeFinished(PlayerNode targetNode)
        {
            ClearAllMarks();

            foreach (var link in targetNode.Links)
            {
                _nodeMarks[link.LinkedNode as PlayerNode] = _freeMarks[0];
                _nodeMarks[link.LinkedNode as PlayerNode].Setup(link.LinkedNode as PlayerNode);
                _freeMarks.RemoveAt(0);
            }
        }

        public void OnHUDStateChanged(HUDState state)
        {
            // && binds tighter than ||, so FinalSequence always hides the marks, while Zoomed and
            // ZoomedSyncPvP hide them only when the reference option is on. Any other state just
            // clears the flag without calling ShowAllMarks.
            if (_hideAllMarksInZoom && (state == HUDState.Zoomed || state == HUDState.ZoomedSyncPvP) || state == HUDState.FinalSequence)
            {
                _hideAllMarks = true;
                HideAllMarks();
            }
            else
            {
                _hideAllMarks = false;
            }
        }

        public void SetMarksVisible(bool visible)
        {
            if (visible)
            {
                ShowAllMarks();
                _hideAllMarks = false;
            }
            else
            {
                HideAllMarks();
                _hideAllMarks = true;
            }
        }

        private PlayerNodeMark LoadMark()
        {
            var markGo = Utils.LoadAndInstantiate(MARK_OBJECT_PREFAB_PATH);
            // Every pooled mark gets the same name, "PlayerNodeMark_mark".
            markGo.name = string.Format(MARK_OBJECT_NAME_TEMPLATE, "PlayerNodeMark");
            return markGo.GetComponent<PlayerNodeMark>();
        }

        private void HideAllMarks()
        {
            foreach (var mark in _nodeMarks)
            {
                mark.Value.Hide();
            }
        }

        private void ShowAllMarks()
        {
            foreach (var mark in _nodeMarks)
            {
                mark.Value.Show();
            }
        }

        private void ClearAllMarks()
        {
            // Bound marks go back to the pool first, so the loop below clears and hides the whole
            // pool, including marks that were already free.
            foreach (var nodeMark in _nodeMarks)
            {
                _freeMarks.Add(nodeMark.Value);
            }
            _nodeMarks.Clear();

            foreach (var freeMark in _freeMarks)
            {
                freeMark.Clear();
                freeMark.Hide();
            }
        }

        private void Start()
        {
            // Any positive value of the reference option enables hiding in zoom. It is read in
            // Start, so a HUD message received before that sees it as false.
            _hideAllMarksInZoom = RefUtils.GetFloat(Env.play.reference, "hide_node_marks_in_zoom") > 0;
        }

    }
}
