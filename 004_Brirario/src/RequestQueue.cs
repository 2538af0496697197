/*
 * Declares RequestFinished, a callback that receives the ResponseMsg of a finished request.
 */
using UnityEngine;
using UnityEngine.Networking;

public delegate void RequestFinished(ResponseMsg msg);
