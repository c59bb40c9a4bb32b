/*
 * Singleton that stacks editor error lines. AddError creates a prefab instance under table, or
 * under tableC when table is null, and starts the instance's default three-second lifetime. Update
 * ticks every entry each frame, then destroys expired ones and lays out the table again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEditorErrorPanel : MonoBehaviour {

	public static UIEditorErrorPanel inst;

	public UITable table;
	public UITableCentre tableC;

	public UIEditorError errorPrefab;

	public List<UIEditorError> errors = new List<UIEditorError>();

	void Awake() {
		inst = this;
	}

	public void AddError(string error) {

		GameObject newError = null;

		if(table != null) {
			newError = NGUITools.AddChild(table.gameObject,errorPrefab.gameObject);
			
			UIEditorError eScript = newError.GetComponent<UIEditorError>();
			
			if(eScript != null) {
				eScript.SetError(error);
				
				errors.Add(eScript);
				
				table.Reposition();
			}
		} else {
			// If both tables are null, the error is dropped and nothing is created.
			if(tableC != null) {
				newError = NGUITools.AddChild(tableC.gameObject,errorPrefab.gameObject);
				
				UIEditorError eScript = newError.GetComponent<UIEditorError>();
				
				if(eScript != null) {
					eScript.SetError(error);
					
					errors.Add(eScript);
					
					tableC.Reposition(0f);
				}
			}
		}
	}

	void Update() {
		// While the game is quitting, the entries are neither ticked nor destroyed.
		if(GM.isQuitting) { return; }
		if(errors.Count > 0) {
			for(int i = 0; i < errors.Count; i++) {

				errors[i].ReduceTimer();

				// An entry is removed only after its full duration has passed, and by then its
				// alpha is already zero.
				if(errors[i].timer < 0) {
					Destroy(errors[i].gameObject);
					errors.RemoveAt(i);
					if(table != null) {
						table.Reposition();
					} else if(tableC != null) {
						tableC.Reposition(0f);
					}

				}
			}
		}
	}

}
