using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A notice popup with a queue: NextRequest takes the next request, ShowRequest opens the popup
/// for it, and it closes after Delay seconds or when the player answers.
/// </summary>
public class UINotification : MonoBehaviour
{
    public float Delay = 3f;
    public Queue<Request> RequestQueue = new Queue<Request>();

    protected Request mCurrentRequest;
    protected float mCurrentTimer;
    protected float mDelay;

    public void AddRequest(Request request)
    {
        RequestQueue.Enqueue(request);
    }

    public virtual void NextRequest()
    {
        mCurrentRequest = RequestQueue.Count > 0 ? RequestQueue.Dequeue() : null;
        mDelay = Delay;
    }

    public void ShowRequest()
    {
        mCurrentTimer = 0;
        gameObject.SetActive(true);
        enabled = true;
        Refresh();
    }

    public void CloseRequest()
    {
        mCurrentRequest = null;
        gameObject.SetActive(false);
    }

    public virtual void Accept()
    {
        CloseRequest();
    }

    public virtual void Decline()
    {
        CloseRequest();
    }

    protected virtual void Refresh()
    {
    }

    protected virtual void Update()
    {
        mCurrentTimer += Time.deltaTime;
        if (mCurrentTimer >= mDelay)
        {
            CloseRequest();
        }
    }
}
