/*
 * Gives game components shortcuts from DhRoot.Instance to the lobby scene, the main-game scene and
 * its window. It also runs a callback after a delay through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DreamHistory
{
	public static class DhBase
	{
		public static float FileVersion = 0.1f; // 파일 버전
	}

	public class DhBaseObject : MonoBehaviour
	{
		public DhRoot Root														{ get { return DhRoot.Instance; } }
		public DhScene_Lobby Scene_Lobby										{ get { return Root.Scene_Lobby; } }
		public DhScene_MainGame Scene_MainGame									{ get { return Root.Scene_MainGame; } }
		public DhWindow_MainGame Window_MainGame								{ get { return Scene_MainGame.Setting.Window_MainGame; } }

		/// <summary>
		/// The wait uses scaled game time. The coroutine stops if this component's GameObject is
		/// deactivated or destroyed first.
		/// </summary>
		public void DelayRun(float delay, System.Action callback)
		{
			StartCoroutine(coroutine_delay(delay, callback));
		}

		System.Collections.IEnumerator coroutine_delay(float delay, System.Action callback)
		{
			yield return new WaitForSeconds(delay);
			callback();
		}
	}
}
