/*
 * A message box that queues messages and shows the oldest; OK removes it and hides the box after
 * the last, while enabling or disabling the box shows or hides the banner ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Dialog : MonoBehaviour
{
    private string title;
	public BannerAds bannerAds;

    public Text titleText;
    public Text messageText;

    public GameObject okBtn;

    private Queue<string> pendingMessages = new Queue<string>();
 
    // Use this for initialization
    void Start()
    {
        okBtn.GetComponent<Button>().onClick.AddListener(Dismiss);
    }

    public void SetTitle(string title)
    {
        this.title = title;
    }

    public void AddMessage(string msg)
    {
        this.pendingMessages.Enqueue(msg);
        // Refreshes immediately instead of waiting for the next frame.
        this.Update();
    }

    // Update is called once per frame
    void Update()
    {
        if(titleText != null)
        {
            titleText.text = this.title;
        }

        var message = pendingMessages.Count > 0? pendingMessages.Peek() 
            : string.Empty;
        messageText.text = message;
    }

    private void Dismiss()
    {
        // Checked before Dequeue, so the box hides as its last message is removed; on an empty
        // queue Dequeue throws.
        if (pendingMessages.Count == 1)
        {
            gameObject.SetActive(false);
        }
        pendingMessages.Dequeue(); 
    }

    public void CleanMessages()
    {
        pendingMessages.Clear();
    }

    public void OnEnable()
    {
        // Each enable builds a new banner view and loads an ad.
        bannerAds.ShowBanner();
    }

    public void OnDisable()
    {
        bannerAds.HideBanner();
    }
}
