using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;

namespace CfmServer
{
  /// <summary>
  /// A callback channel whose BeginX calls run one at a time, each finished with its EndX before
  /// the next starts. Mono's channel proxy keeps one wait handle and an unlocked dictionary for all
  /// the asynchronous calls in flight on a channel, so calls begun on two threads (the device
  /// thread and an operation) lose each other's results: EndX throws KeyNotFoundException or blocks
  /// for ever. A failure is thrown by BeginX, as from a channel that is gone; the caller's own
  /// callback and EndX then complete a finished call.
  /// </summary>
  internal class CfmCallbackChannel<T> : RealProxy
  {
    private readonly T channel;
    private readonly object callLock = new object();

    private CfmCallbackChannel(T channel)
      : base(typeof(T))
    {
      this.channel = channel;
    }

    internal static T Wrap(T channel)
    {
      return (T)new CfmCallbackChannel<T>(channel).GetTransparentProxy();
    }

    public override IMessage Invoke(IMessage message)
    {
      IMethodCallMessage call = (IMethodCallMessage)message;
      object[] args = call.Args;
      try
      {
        if (call.MethodName.StartsWith("End"))
        {
          return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
        AsyncCallback callback = (AsyncCallback)args[args.Length - 2];
        args[args.Length - 2] = null;
        lock (callLock)
        {
          IAsyncResult result = (IAsyncResult)call.MethodBase.Invoke(channel, args);
          typeof(T).GetMethod("End" + call.MethodName.Substring("Begin".Length)).Invoke(channel, new object[] { result });
        }
        IAsyncResult finished = new FinishedCall(args[args.Length - 1]);
        if (callback != null)
        {
          callback(finished);
        }
        return new ReturnMessage(finished, null, 0, call.LogicalCallContext, call);
      }
      catch (TargetInvocationException ex)
      {
        return new ReturnMessage(ex.InnerException, call);
      }
    }

    private class FinishedCall : IAsyncResult
    {
      internal FinishedCall(object state)
      {
        AsyncState = state;
      }

      public object AsyncState { get; private set; }

      public WaitHandle AsyncWaitHandle
      {
        get { return new ManualResetEvent(true); }
      }

      public bool CompletedSynchronously
      {
        get { return true; }
      }

      public bool IsCompleted
      {
        get { return true; }
      }
    }
  }
}
