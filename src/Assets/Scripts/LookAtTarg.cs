/*
 * Lets the user type a name on the touch keyboard. The camera switches to SmoothRotate at fov, the
 * typed text is mirrored live onto a 3D text, and the confirmed name is stored in the scene's baby
 * data before the waiting sequence step ends.
 */
using UnityEngine;
using System.Collections;

public class LookAtTarg : AreaActionBase {

	public SmoothLookAt stopLookingAt;
	public SmoothRotate rotate;
	public SequenceWait wait;

	public TextMesh text;
	public TMPro.TextMeshPro textPro;

    public SwapScene scene;

    public int charMax = 10;

	public float speed = 0.1f;

	public string demoString;

	public ButtonInput button;

	public float fov = 20f;

	public float firstWaitTime = 2f;
	public float secondWaitTime = 1f;

	public override InputHighlighterButton.DraggingType type {
		get {
			return InputHighlighterButton.DraggingType.Use;
		}
	}


	public override void act ()
	{
		StartCoroutine(doActing());
	}

	protected IEnumerator doActing() {
		
		button.selectAndClick();
		button.draggable = false;

        stopLookingAt.enabled = false;
        rotate.enabled = false;

        rotate.fov = fov;
        rotate.enabled = true;

		TouchScreenKeyboard.hideInput = false;

		bool first = true;
		bool autocorrection = true;
        // The keyboard reopens after a cancel or an empty entry, so the loop ends only with
        // non-empty text.
        while (true) {

			TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, autocorrection);

			while (!keyboard.done && !keyboard.wasCanceled)  {

				// Text is cut to charMax characters: with charMax 10, a 14-character entry shows
				// its first 10.
				string newText = keyboard.text.Substring(0, Mathf.Min(keyboard.text.Length, charMax));

				if (textPro != null) {
					
					textPro.text = newText;
				} else {

					text.text = newText;
				}

				yield return null;

                // The button is clicked a second time after the first frame with the keyboard
                // open, and only once across the whole loop.
                if (first) {
				
				    button.selectAndClick();

				    first = false;
			    }
            }

			if (keyboard.wasCanceled || keyboard.text == null || keyboard.text.Length == 0) {
                
                continue;
            } else {
				string lastText = keyboard.text.Substring(0, Mathf.Min(keyboard.text.Length, charMax));
				if (textPro != null) textPro.text = lastText; else text.text = lastText;
				break;
			}
        }

		((BabyData)scene.data["baby"].data).name = textPro == null ? text.text : textPro.text;

		wait.terminated = true;

        yield break;
	}

}
