/*
 * Post builds every request body from the caller's fields plus the app fields of the config.
 * RequestLiveOpsData maps the action to an event type, reports to LiveOpsDelegate before the
 * request and again after it, whatever happens in between. SendCustomEventData only logs the reply
 * or the error.
 */
#pragma warning disable SYSLIB0014 // HttpWebRequest, as NetworkType.Http_HttpWebRequest names it
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using UnityEngine;
using Valdedor.LiveOps.Entity;

namespace Valdedor.LiveOps.Module.Network.HttpLib
{
    /// <summary>
    /// HTTP transport: POSTs a JSON body to ServerUrl + action and hands the reply to the delegate
    /// of the event type. Requests run synchronously on the calling thread.
    /// </summary>
    public class NetworkModuleHttp : NetworkModuleBase
    {
        /// <summary>
        /// Address of the live-ops server (LIVEOPS_SERVER_URL, default loopback).
        /// </summary>
        public static string ServerUrl = Environment.GetEnvironmentVariable("LIVEOPS_SERVER_URL") ?? "http://127.0.0.1:18080/";

        public static NetworkModuleHttp Create(LiveOpsInitConfig config)
        {
            NetworkModuleHttp module = new NetworkModuleHttp();
            // A config that InitConfig refuses gives null rather than a module, so callers must
            // check the result.
            if (module.InitConfig(config))
            {
                return module;
            }
            return null;
        }

        /// <summary>
        /// Sends Waiting, then the reply's code with the parsed data (data only on success);
        /// a request that fails or cannot be read gives Failed.
        /// </summary>
        public override void RequestLiveOpsData(string actionApi, Dictionary<string, object> data)
        {
            LiveOpsConstants.EventType eventType = GetEventType(actionApi);
            // Waiting goes out before the blocking request, so listeners hear of it even when the
            // request then fails.
            LiveOpsDelegate.OnResult(eventType, LiveOpsConstants.Event.Waiting, null);

            LiveOpsConstants.Event status;
            LiveOpsData liveOpsData = null;
            try
            {
                // Any failure in here becomes Failed: a WebException from a non-success HTTP
                // status or the timeout, malformed JSON, or a missing property.
                using (JsonDocument reply = JsonDocument.Parse(Post(actionApi, data)))
                {
                    JsonElement root = reply.RootElement;
                    status = (LiveOpsConstants.Event)root.GetProperty(LiveOpsConstants.KEY_CODE).GetInt32();
                    // requestId is read before the success check, so a reply lacking it ends as
                    // Failed even with a success code.
                    Debug.Log(actionApi + " -> code " + (int)status + ", requestId " + root.GetProperty(LiveOpsConstants.KEY_REQUEST_ID));
                    // Any other code is passed on as it is, with null data.
                    if (status == LiveOpsConstants.Event.Successed)
                    {
                        liveOpsData = LiveOpsData.Create(root.GetProperty(LiveOpsConstants.KEY_DATA));
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(actionApi + " failed: " + e.Message);
                status = LiveOpsConstants.Event.Failed;
                liveOpsData = null;
            }
            // Reached on both paths, so every call ends with a second result after Waiting.
            LiveOpsDelegate.OnResult(eventType, status, liveOpsData);
        }

        public override void SendCustomEventData(string actionApi, Dictionary<string, object> data)
        {
            try
            {
                // Errors are only logged, and no delegate hears of a custom event.
                Debug.Log(actionApi + " -> " + Post(actionApi, data));
            }
            catch (Exception e)
            {
                Debug.Log(actionApi + " failed: " + e.Message);
            }
        }

        private string Post(string actionApi, Dictionary<string, object> data)
        {
            // Copied so the caller's dictionary is left unchanged; null data gives a body of the
            // config fields alone.
            Dictionary<string, object> body = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
            // Set after the copy, so a same-named key in data is overwritten by the config's
            // value.
            body["appKey"] = config.AppKey;
            body["appVersion"] = config.AppVersion;
            body["country"] = config.Country;
            // Sent as the enum's name, not its number.
            body["storePlatform"] = config.StorePlatform.ToString();
            body["channel"] = config.Channel;
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(body);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerUrl + actionApi);
            request.Method = "POST";
            request.ContentType = "application/json";
            // In milliseconds; it covers getting the request stream and the response.
            request.Timeout = 5000;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static LiveOpsConstants.EventType GetEventType(string actionApi)
        {
            switch (actionApi)
            {
                case LiveOpsConstants.ACTION_API_GET_ACTIVE_EVENT:
                    return LiveOpsConstants.EventType.normal;
                case LiveOpsConstants.ACTION_API_GET_PERMANENT_EVENT:
                    return LiveOpsConstants.EventType.permanent;
                case LiveOpsConstants.ACTION_API_GET_VIP_EVENT:
                    return LiveOpsConstants.EventType.vip;
            }
            // Any other action gives none, yet RequestLiveOpsData still reports both its results
            // under that type.
            return LiveOpsConstants.EventType.none;
        }
    }
}
