// Stand-in for Photon PUN classic's view components (PhotonView, Photon.MonoBehaviour, transform/animator views); not the real library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    internal static class PunReflect
    {
        static readonly Dictionary<(Type, string, bool, int), MethodInfo> cache = new Dictionary<(Type, string, bool, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool rpc, int argCount)
        {
            var key = (type, name, rpc, argCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (var t = type; found == null && t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && (!rpc || m.IsDefined(typeof(PunRPC), true)));
            return cache[key] = found;
        }

        internal static object Convert(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsArray && v is Array a)
            {
                var et = t.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Convert(a.GetValue(i), et), i);
                return r;
            }
            if (t.IsEnum) return Enum.ToObject(t, v);
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    internal static bool instantiating;
    int id;
    public int ownerId;
    public byte group;
    public object[] instantiationData { get; set; }

    public int viewID
    {
        get { return id; }
        set
        {
            PhotonView old;
            if (id != 0 && PhotonNetwork.views.TryGetValue(id, out old) && ReferenceEquals(old, this)) PhotonNetwork.views.Remove(id);
            id = value;
            if (value != 0) PhotonNetwork.views[value] = this;
        }
    }

    public PhotonPlayer owner { get { var r = PhotonNetwork.room; return r == null ? null : r.players.FirstOrDefault(p => p.ID == ownerId); } }
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); } }

    void Awake() { if (!instantiating && id == 0) viewID = PhotonNetwork.AllocateSceneViewID(); }
    void OnDestroy() { viewID = 0; }

    public void TransferOwnership(PhotonPlayer newOwner) { TransferOwnership(newOwner == null ? 0 : newOwner.ID); }
    /// <summary>
    /// Only the local ownerId field changes; real PUN also sends the ownership change to the other
    /// clients.
    /// </summary>
    public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        // Others and OthersBuffered are dropped here, and All, AllBuffered and similar targets run
        // only on this client; real PUN sends the call to the remote players in the room.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        // For MasterClient, this stub runs the method only when the local player is master and
        // otherwise drops it; real PUN sends the call to the master client.
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
        Execute(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName)) return;
        if (targetPlayer == null) { Debug.LogError("RPC \"" + methodName + "\" failed: targetPlayer is null."); return; }
        // A player who is not local receives nothing here, while real PUN sends the call over the
        // network to that player.
        if (targetPlayer.IsLocal) Execute(methodName, parameters);
    }

    static bool CanSend(string methodName)
    {
        if (PhotonNetwork.inRoom) return true;
        Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is dropped.");
        return false;
    }

    void Execute(string methodName, object[] args)
    {
        args = args ?? new object[0];
        bool found = false;
        foreach (var b in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (b == null) continue;
            var m = Photon.PunReflect.Find(b.GetType(), methodName, true, args.Length);
            if (m == null) continue;
            found = true;
            var ps = m.GetParameters();
            var a = new object[args.Length];
            for (int i = 0; i < a.Length; i++) a[i] = Photon.PunReflect.Convert(args[i], ps[i].ParameterType);
            try { m.Invoke(b, a); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        if (!found) Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with the [PunRPC] property that takes " + args.Length + " argument(s).");
    }
}

public static class PhotonViewExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

[Serializable]
public class PhotonTransformViewPositionModel
{
    public enum InterpolateOptions { Disabled, FixedSpeed, EstimatedSpeed, SynchronizeValues, Lerp }
    public bool SynchronizeEnabled = true;
    public InterpolateOptions InterpolateOption = InterpolateOptions.EstimatedSpeed;
    public float InterpolateLerpSpeed = 1f;
}

[RequireComponent(typeof(PhotonView))]
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
    public PhotonTransformViewPositionModel m_PositionModel = new PhotonTransformViewPositionModel();
}

[RequireComponent(typeof(PhotonView))]
public class PhotonAnimatorView : UnityEngine.MonoBehaviour
{
    public enum SynchronizeType { Disabled, Discrete, Continuous }
    [Serializable] public class SynchronizedParameter { public string Name; public SynchronizeType SynchronizeType; }
    [SerializeField] List<SynchronizedParameter> m_SynchronizeParameters = new List<SynchronizedParameter>();
    public List<SynchronizedParameter> GetSynchronizedParameters() { return m_SynchronizeParameters; }
}
