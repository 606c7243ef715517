/*
 * Raises its destroy event when Unity destroys this component or its GameObject.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3.AOps {
	public class DestructionDetector : MonoBehaviour {
		public event Action destroy;
		
		private void OnDestroy() {
			LangUtils.InvokeEvent(destroy);
		}
	}
}
