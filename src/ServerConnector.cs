/*
 * Sends server requests one at a time from a FIFO queue through Unity's WWW, and raises
 * ServerReply for each response with a valid status. InitializeConnector must run first, since it
 * builds the headers and server roots and queues the init request. SendRequest starts the queue
 * only when nothing is in flight, and each handled reply starts the next request. Exhausted
 * retries, an empty reply, or an invalid status removes every ServerReply subscriber and shows a
 * no-connection popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerConnector : AdvancedMonoBehaviour
{
    public const string OK_SERVER_DOMAIN = "rendezvous-ok.slots-server.example";
    public const string FB_SERVER_DOMAIN = "rendezvous-fb.slots-server.example";
    public const string LOCAL_SERVER_DOMAIN = "fortune-local.slots-server.example";

	public static ServerConnector instance = null;
		
	Queue<ServerRequest> _requestQuery;
	ServerRequest _currentRequest;

	Dictionary<string, string> _requestHeaders;	
	
	/// <summary>
	/// True from the start of a request until its reply is handled or its retries run out; while it
	/// is true, SendRequest only enqueues.
	/// </summary>
	bool _inProgress = false;

    /// <summary>
    /// True while a Blockable request is in flight; any other Blockable request dequeued in that
    /// time is dropped, not requeued.
    /// </summary>
    bool _blockableInProgress = false;

    bool _serverReady = false;

    //******************************************************************************
    //SERVER EVENTS
    //******************************************************************************
    public delegate void ServerEventHandler(ServerResponse response);
    public event ServerEventHandler ServerReply;
    //******************************************************************************

    void Awake()
    {
        ServerConnector.instance = this;
        _blockableInProgress = false;
        _requestQuery = new Queue<ServerRequest>();

        _inProgress = false;
        _serverReady = false;
    }

	/// <summary>
	/// Clears the queue and the flags, but a coroutine that is already running is not stopped.
	/// </summary>
	public void Reset()
	{
		_requestQuery.Clear();
		_currentRequest = null;
        _inProgress = false;
		_blockableInProgress = false;
		_serverReady = false;
	}

	public void InitializeConnector(string ServerDomainString)
	{
		_requestHeaders = new Dictionary<string, string>();
		
		string platformPostFix = string.Empty;

        // The platform label is always Android, so the header reads "Slots/<version> (Android;
        // Mobile)".
        platformPostFix = "Android";

        _requestHeaders.Add("User-Agent", "Slots/" + MtmPlugin.MtmBundleVersionClient() + " (" + platformPostFix + "; Mobile)");

        Debug.Log("Init server connector to URL: " + ServerDomainString);

        ServerRequest.INIT_SERVER_ROOT = ServerRequest.WEB_PREFIX + ServerDomainString + ServerRequest.WEB_SUFFIX;
        ServerRequest.CURRENT_SERVER_ROOT = ServerRequest.WEB_PREFIX + ServerDomainString + ServerRequest.WEB_SUFFIX;

        SendRequest(new InitRequest());

	}

	public void SendRequest(ServerRequest request)
	{
		_requestQuery.Enqueue(request);
		if(!_inProgress)
		{
                  SendRequestFromQueue();
          }        

	}

    private void SendRequestFromQueue()
    {

        if (_requestQuery.Count > 0)
        {
            _currentRequest = _requestQuery.Dequeue();

            if (_currentRequest != null)
              {
                  // A second Blockable request is discarded and the method recurses to the next
                  // entry; null entries are skipped the same way.
                  if (_currentRequest.Blockable && _blockableInProgress)
                  {
                      SendRequestFromQueue();
                      return;
                  }

                  _blockableInProgress = _currentRequest.Blockable;

                  StartCoroutine(SendAndLoad(_currentRequest));
                  // StartCoroutine runs SendAndLoad only as far as its first yield, so this flag
                  // is set before any reply is handled.
                  _inProgress = true;
                  
            }
            else 
            {
                SendRequestFromQueue();
            }
        }
    }

    IEnumerator SendAndLoad(ServerRequest req)
    {
        string connectorError = string.Empty;

        // Makes up to three attempts; the first one with no WWW error goes to ReceivedReply and
        // ends the coroutine.
        for (int i = 0; i < 3; i++)
        {
            WWW connector = new WWW(req.GetUrl(), req.GetPostData(), _requestHeaders);

            Debug.Log("Sending request: " + req.GetUrl());

            yield return connector;


            if (connector.error == null)
            {
                ReceivedReply(connector);
                yield break;
            }

            connectorError = connector.error;
        }

        ShutDownConnection("[WWW.ERROR " + connectorError + "] " + req.GetUrl());

        // The queue is not restarted after a failure, so waiting requests go out on the next
        // SendRequest call.
        _inProgress = false;
    }

    void ReceivedReply(WWW connector)
    {
        // A reply with no text counts as a content error even when the transfer succeeded.
        if (connector.text != null && connector.text != string.Empty)
        {
            // The blockable lock is released as soon as text arrives, before the status is
            // checked.
            if (_currentRequest.Blockable) _blockableInProgress = false;

            Debug.Log("Reply in connector: " + connector.url + ", text reply: " + connector.text);
            ServerResponse response = _currentRequest.GetResponseInstance();

            response.ProcessResponse(connector.text);

            if (response.IsValidStatus)
            {
                OnServerReply(response);


                _currentRequest = null; 
            }
            else
            {
                ShutDownConnection("[STATUS.ERROR " + response.statusValue + "] " + _currentRequest.GetUrl());
            }
        }
        else
        {
			TrackersModel.Instance.DoSimpleTrack("error:server:" + _currentRequest.subUrl);
			
            ShutDownConnection("[CONTENT.ERROR] " + _currentRequest.GetUrl());
        }

        // The in-flight flag is cleared and the next queued request is started, after success and
        // failure alike.
        _inProgress = false;

        SendRequestFromQueue();

    }

    /// <summary>
    /// Every handler is unsubscribed, so later replies reach no listener until components subscribe
    /// again.
    /// </summary>
    private void ShutDownConnection(string errorURL = null)
    {
        if (ServerReply != null)
        {
            var delegates = ServerReply.GetInvocationList();
            foreach (ServerEventHandler theDelegate in delegates)
            {
                this.ServerReply -= theDelegate;
            }
        }

        PopupManager.instance.AddPopup(new Popups.Data.NoConnectionPopupData(errorURL));
    }

    protected virtual void OnServerReply(ServerResponse responseInstance)
    {
        if (ServerReply != null)
        {
            ServerReply(responseInstance);
        }
    }


    //******************************************************************************
    //REQUESTS
    //******************************************************************************
    public void Login()
    {
        SendRequest(new LoginRequest());
    }


    public void GetSlotState()
    {
        SendRequest(new SlotStateRequest());

    }

    public void CollectSlotBonus(ArrayList slotIds)
    {
        SendRequest(new SlotBonusRequest(slotIds));
    }

    public void RequestSpin(int bet, bool asFreeSpin = false)
    {
        ServerRequest request = null;

        // A free spin ignores the bet value.
        if (asFreeSpin)
        {
            request = new FreeSpinRequest();
        }
        else
        {
            request = new SpinRequest(bet);
        }
        
        SendRequest(request);

    }

    public void RequestBonusGame()
    {
        SendRequest(new BonusGameRequest());
    }

    public void RequestWheelSpin()
    {
        SendRequest(new WheelSpinRequest());
    }

}

public class ServerEventArgs : System.EventArgs
{
    public ServerResponse responseInstance;
}
