using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//Helper component that lowers a button's text while the pointer is down on or over the button, and raises it again afterwards.
public class WordfitTextButtonsHelper : MonoBehaviour {

	public List<Button> textButtons = new List<Button> ();

	void Start() {
		foreach (Button textButton in textButtons) {
			AttachHelperToButton(textButton);
		}
	}

	void AttachHelperToButton(Button refButton) {
		// Every button gets its own trigger; enter and down lower the text, exit and up raise it,
		// so releasing while still hovering leaves the text raised.
		EventTrigger trigger = refButton.gameObject.AddComponent<EventTrigger>();

		//pointer down handler to lower the text
		EventTrigger.Entry entry_down = new EventTrigger.Entry();
		entry_down.eventID = EventTriggerType.PointerDown;
		// The lambda captures refButton, so each listener moves only its own button's text.
		entry_down.callback.AddListener( (eventData) => { HandleLowerText(refButton); } );
		trigger.triggers.Add(entry_down);

		//pointer up handler to raise the text
		EventTrigger.Entry entry_up = new EventTrigger.Entry();
		entry_up.eventID = EventTriggerType.PointerUp;
		entry_up.callback.AddListener( (eventData) => { HandleRaiseText(refButton); } );
		trigger.triggers.Add(entry_up);

		//pointer exit handler to raise the text
		EventTrigger.Entry entry_exit = new EventTrigger.Entry();
		entry_exit.eventID = EventTriggerType.PointerExit;
		entry_exit.callback.AddListener( (eventData) => { HandleRaiseText(refButton); } );
		trigger.triggers.Add(entry_exit);

		//pointer enter handler to lower the text
		EventTrigger.Entry entry_enter = new EventTrigger.Entry();
		entry_enter.eventID = EventTriggerType.PointerEnter;
		entry_enter.callback.AddListener( (eventData) => { HandleLowerText(refButton); } );
		trigger.triggers.Add(entry_enter);
		
	}

	void HandleLowerText(Button refButton) {
		//lower the text y position
		refButton.GetComponentInChildren<Text> ().rectTransform.localPosition = new Vector3 (0, -10, 0);
	}

	void HandleRaiseText(Button refButton) {
		//raise the text y position
		refButton.GetComponentInChildren<Text> ().rectTransform.localPosition = new Vector3 (0, 0, 0);
	}

}
