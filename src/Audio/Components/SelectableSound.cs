/*
 * Plays the assigned hoverSound when the pointer enters this UI element and clickSound when it is
 * clicked, both through the shared SoundSystem instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Audio.Components
{
	public class SelectableSound : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
	{
		[SerializeField] public SoundDef hoverSound;
		[SerializeField] public SoundDef clickSound;
		public void OnPointerEnter(PointerEventData eventData)
		{
			SoundSystem.Instance.Play(hoverSound);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			SoundSystem.Instance.Play(clickSound);
		}
	}
}
