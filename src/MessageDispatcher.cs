/*
 * Routes messages to the observers registered for their exact type, through one process-wide
 * instance reached via Instance. Observers attach per type and detach from all types at once. They
 * receive a message in attach order, either straight away through postMessage or when
 * dispatchMessages drains the pending queue. Destroy empties both the queue and every
 * registration.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Sends and (optionally) does something about message
/// </summary>
public sealed class MessageDispatcher
{
    #region Variables
    private static readonly MessageDispatcher instance = new MessageDispatcher();

    Queue<IMessage> messagesToDispatch = new Queue<IMessage>();

    class MessageObserverList : List<IMessageObserver> 
    {
    }

    /// <summary>
    /// Keys are exact runtime types because notifyObservers looks up msg.GetType(), so an observer
    /// attached for MessageWebServer does not receive a MessageWebServerAbort.
    /// </summary>
    Dictionary<Type, MessageObserverList> observers = new Dictionary<Type, MessageObserverList>(100);

    #endregion

    #region Functions

    public static MessageDispatcher Instance
    {
        get {return instance;}
    }
    
    MessageDispatcher()
    {
    }

    /// <summary>
    /// Attaching the same observer twice for one type is ignored, but one observer may be attached
    /// for several types.
    /// </summary>
    public void attachObserver(IMessageObserver obs, Type type)
    {
        MessageObserverList list = null;
        if(observers.TryGetValue(type, out list))
        {
            if(!list.Contains(obs))
            {
                list.Add(obs);
            }
        }
        else
        {
            MessageObserverList newList = new MessageObserverList();
            newList.Add(obs);
            observers.Add(type, newList);
        }
    }

    public void detachObserver(IMessageObserver obs)
    {
        foreach(MessageObserverList observerList in observers.Values)
        {
            // Removes every occurrence; lists left empty stay in the dictionary.
            while(observerList.Remove(obs))
            {
            }
        }
    }

    /// <summary>
    /// Delivery runs synchronously inside this call, before it returns.
    /// </summary>
    public void postMessage(IMessage msg)
    {
        // Send it straight away.
        notifyObservers(msg);
    }

    /// <summary>
    /// Drains in first-in, first-out order until the queue is empty.
    /// </summary>
    public void dispatchMessages()
    {
        while(messagesToDispatch.Count > 0)
        {
            
            IMessage msg = messagesToDispatch.Dequeue();
            notifyObservers(msg);
            
        }
    }

    void notifyObservers(IMessage msg)
    {
        MessageObserverList list = null;
        // A message whose type has no attached observer is dropped silently.
        if(observers.TryGetValue(msg.GetType(), out list))
        {
            // A copy is walked, so observers attached during this loop wait for the next message
            // and one detaching shifts no other; an observer detached before its turn is skipped.
            IMessageObserver[] copy = list.ToArray();
            for(int i=0, length =copy.Length; i<length; ++i)
            {
                if(list.Contains(copy[i]))
                {
                    IMessageObserver obs = copy[i];
                    obs.OnMessage(msg);
                }
            }
        }
    }


    public void Destroy()
    {
        messagesToDispatch.Clear();
        observers.Clear();
    }

    /// <summary>
    /// Lists pending messages, then each type with its observers, each observer followed by a
    /// comma.
    /// </summary>
    public string toString()
    {
        string output = "\n[ Messages to dispatch:\n";
        foreach (IMessage msg in messagesToDispatch)
        {
            output += msg + "\n";
        }

        output+="]\n[ Registered observers:\n";
        foreach(KeyValuePair<Type, MessageObserverList> kpair in observers)
        {
            output+= "Key: " + kpair.Key + " Values: ";
            if (kpair.Value != null) {
                foreach (IMessageObserver obs in kpair.Value) 
                {
                    output+= obs.ToString() +",";
                }
            }
            output+="\n";
        }
        output+="]";
        return output;
    }
    #endregion
}
