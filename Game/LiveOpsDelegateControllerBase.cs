/*
 * Receives LiveOps event callbacks and routes each status to an overridable hook, keeping the
 * delivered data only on success. GetEventId then checks product ids against that stored data, so
 * it returns an empty string until a Successed event has arrived.
 */
using UnityEngine;
using Valdedor.LiveOps;
using Valdedor.LiveOps.Entity;

public class LiveOpsDelegateControllerBase
{
    protected LiveOpsData liveOpsData;

    public virtual void OnReceiveEventsDeleagate(LiveOpsConstants.Event status, LiveOpsData data)
    {
        if (status == LiveOpsConstants.Event.Waiting)
        {
            OnWaiting();
        }
        else if (status == LiveOpsConstants.Event.Successed)
        {
            // Stored before OnSuccess so an override can read the new data.
            liveOpsData = data;
            OnSuccess();
        }
        else
        {
            // Any other status counts as failure, and the previously stored data stays.
            OnFail();
        }
        Debug.Log("OnReceiveEventsDeleagate -> event status = " + status);
    }

    public virtual void Init()
    {
        Debug.Log("LiveOpsDelegateControllerBase -> Init");
    }

    public virtual void OnSuccess()
    {
        Debug.Log("LiveOpsDelegateControllerBase -> OnSuccess");
    }

    public virtual void OnWaiting()
    {
        Debug.Log("LiveOpsDelegateControllerBase -> OnWaiting");
    }

    public virtual void OnFail()
    {
        Debug.Log("LiveOpsDelegateControllerBase -> OnFail");
    }

    public virtual string GetEventId(string productId)
    {
        if (string.IsNullOrEmpty(productId) || liveOpsData == null)
        {
            return string.Empty;
        }
        // A match on any package returns the one event id shared by the whole data set. The
        // comparison is exact and case-sensitive.
        foreach(var packageData in liveOpsData.LiveOpsPackageDataList)
        {
            if (packageData.GameProductId.Equals(productId))
            {
                return liveOpsData.EventId;
            }
        }
        return string.Empty;
    }

    public virtual bool IsExistGameProductData(LiveOpsPackageData packageData)
    {
        if (packageData == null)
        {
            return false;
        }
        return true;
    }
}
