/*
 * Maps game events to named clips on JSoundManager. Background music starts with its second
 * argument true. Effects go through PlayEffectSync, some with an extra float argument that is
 * either passed in by the caller or fixed in code.
 */
using UnityEngine;
using DG.Tweening;

namespace Zensator.DreamHistory
{
	public static class DhGameSound
	{
		public static void PlayBGM_Lobby()					{ JSoundManager.Instance.PlayBGM("Lobby", true); }

		/// <summary>
		/// The stage number is padded to two digits: stage 3 plays "Stage03", stage 12 "Stage12",
		/// and stage 123 "Stage123".
		/// </summary>
		public static void PlayBGM_Stage(int stage)			{ JSoundManager.Instance.PlayBGM(string.Format("Stage{0:00}", stage), true); }
		public static void PlayEffect_ButtonClick()			{ JSoundManager.Instance.PlayEffectSync("ButtonClick"); }
		public static void PlayEffect_HintButtonClick()		{ JSoundManager.Instance.PlayEffectSync("HintButtonClick"); }
		public static void PlayEffect_FindItem()			{ JSoundManager.Instance.PlayEffectSync("FindItem"); }
		public static void PlayEffect_WrongItem()			{ JSoundManager.Instance.PlayEffectSync("WrongItem", 0.3f); }
		public static void PlayEffect_PopupResult(float normalizedSound)	{ JSoundManager.Instance.PlayEffectSync("PopupResult", normalizedSound); }
		public static void PlayEffect_PopupRetry()			{ JSoundManager.Instance.PlayEffectSync("PopupRetry"); }
		public static void PlayEffect_PopupDesc()			{ JSoundManager.Instance.PlayEffectSync("PopupDesc"); }
		public static void PlayEffect_PopupInGameTopUIButton()		{ JSoundManager.Instance.PlayEffectSync("PopupInGameTopUIButton"); }
	}
}
