/*
 * Shows one text message on a shared panel, reached through the static instance set in Awake.
 * ShowMessage sets the text, fades the panel in if it is hidden, and with a positive timer starts
 * a coroutine that counts panelTimer down each frame, then calls CloseMessage. A panelTimer above
 * zero marks that countdown as running.
 */
using UnityEngine;
using System.Collections;

public class UIControllerInfo : MonoBehaviour {

    public static UIControllerInfo inst;
    public UIPanel messagePanel;
    public UISprite messageBack;
    public UILabel messageLabel;

    private float panelTimer = 0;


    public Color flashLow;
    public Color flashHigh;

	// Use this for initialization
	private void Awake ()
    {
        inst = this;
    }
	
	public void FlashMessage ()
    {
        // PingPong over Time.time*2 moves t from 0 to 1 in half a second and back, so the label
        // color cycles once per second.
        float t = Mathf.PingPong(Time.time * 2, 1);
        this.messageLabel.color = Color.Lerp(this.flashHigh, this.flashLow, t);
	}

    public void ShowMessage(string message, float timer = 0)
    {
        this.messageLabel.text = message;

        if (!this.messagePanel.gameObject.activeSelf)
        {
            NGUITools.SetActive(this.messagePanel.cachedGameObject, true);
            TweenAlpha.Begin(this.messagePanel.cachedGameObject, 0.5f, 1);
        }
        
        if (this.panelTimer > 0)
        {
            StopCoroutine("CloseMessageTimer");
        }
        if (timer > 0)
        {
            StartCoroutine("CloseMessageTimer", timer);
        }
    }

    public void CloseMessage()
    {
        if (this.panelTimer > 0)
        {
            StopCoroutine("CloseMessageTimer");
        }
        this.panelTimer = 0;
        this.messagePanel.gameObject.SetActive(false);
    }

    private IEnumerator CloseMessageTimer(float timer)
    {
        if (timer > 0)
        {
            this.panelTimer = timer;
        }

        while (this.panelTimer > 0)
        {
            this.panelTimer -= Time.deltaTime;
            yield return null;
        }
        this.CloseMessage();
        yield return null;
    }
}
