// Stand-in for PUN 2's PhotonView, [PunRPC], RpcTarget, PhotonMessageInfo, IPunObservable, PhotonStream and
// MonoBehaviourPunCallbacks: view ids, ownership, RPCs found by name and run on the local copy.
// Not here: observed components are never serialized (no stream is sent), no buffered RPCs for late joiners,
// no ownership options (TransferOwnership always takes effect), no RPC shortcuts or parameter serialization.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    public struct PhotonMessageInfo
    {
        public readonly Player Sender;
        public readonly PhotonView photonView;
        public readonly double SentServerTime;

        public PhotonMessageInfo(Player sender, double sentServerTime, PhotonView view)
        {
            Sender = sender;
            SentServerTime = sentServerTime;
            photonView = view;
        }
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonStream
    {
        readonly List<object> data = new List<object>();
        int readIndex;

        public PhotonStream(bool write, object[] incomingData = null)
        {
            IsWriting = write;
            if (incomingData != null)
                data.AddRange(incomingData);
        }

        public bool IsWriting { get; }
        public bool IsReading => !IsWriting;
        public void SendNext(object obj) => data.Add(obj);
        public object ReceiveNext() => data[readIndex++];
        public object[] ToArray() => data.ToArray();
    }

    public class PhotonView : MonoBehaviour
    {
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly Dictionary<int, int> lastIds = new Dictionary<int, int>();

        [NonSerialized] int viewId;
        [NonSerialized] int ownerActorNr;
        [NonSerialized] internal int creatorActorNr;

        static PhotonView()
        {
            PhotonServer.Init();
        }

        public int ViewID => viewId;
        public int OwnerActorNr => ownerActorNr;

        // offline everything is ours; online what the local player owns, and room objects on the master client
        public bool IsMine => PhotonNetwork.OfflineMode
            || (ownerActorNr != 0 && ownerActorNr == PhotonNetwork.LocalPlayer.ActorNumber)
            || (ownerActorNr == 0 && PhotonNetwork.IsMasterClient);

        public static PhotonView Find(int viewId)
        {
            PhotonView view;
            return views.TryGetValue(viewId, out view) && view != null ? view : null;
        }

        public void TransferOwnership(int newOwnerId) => ownerActorNr = newOwnerId;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            PhotonNetwork.Rpc(this, methodName, target, parameters);
        }

        // a view in a scene: a room object with the next free id below 1000
        internal override void OnEngineAwake()
        {
            if (viewId == 0)
                Register(AllocateId(0), 0);
        }

        internal override void OnEngineDestroy()
        {
            PhotonView registered;
            if (views.TryGetValue(viewId, out registered) && registered == this)
                views.Remove(viewId);
        }

        internal void Register(int id, int actorNr)
        {
            OnEngineDestroy();
            viewId = id;
            ownerActorNr = creatorActorNr = actorNr;
            views[id] = this;
        }

        internal static void ReleaseOwnedBy(int actorNr)
        {
            foreach (PhotonView view in views.Values.Where(v => v != null && v.ownerActorNr == actorNr))
                view.ownerActorNr = 0;
        }

        internal static List<PhotonView> CreatedBy(int actorNr) =>
            views.Values.Where(v => v != null && v.creatorActorNr == actorNr).ToList();

        // actorNr * 1000 + n, n counting up from the last one given and skipping ids in use
        internal static int AllocateId(int actorNr)
        {
            int last;
            lastIds.TryGetValue(actorNr, out last);
            for (int i = 1; i < 1000; i++)
            {
                int n = (last + i - 1) % 999 + 1;
                int id = actorNr * 1000 + n;
                if (Find(id) == null)
                {
                    lastIds[actorNr] = n;
                    return id;
                }
            }
            throw new InvalidOperationException("No free view id left for actor " + actorNr);
        }

        internal static void ResetIds()
        {
            views.Clear();
            lastIds.Clear();
        }

        // runs the [PunRPC] method of that name on each MonoBehaviour of this GameObject
        internal void Execute(string methodName, object[] args, PhotonMessageInfo info)
        {
            args = args ?? new object[0];
            bool found = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object[] call = method.Name == methodName && method.IsDefined(typeof(PunRPC), true) ? Arguments(method, args, info) : null;
                    if (call == null)
                        continue;
                    found = true;
                    try
                    {
                        method.Invoke(behaviour, call);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    break;
                }
            }
            if (!found)
                Debug.LogError("PhotonView with ID " + viewId + " has no (non-static) method \"" + methodName + "\" marked with the [PunRPC](C#) property! Args: "
                    + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
        }

        static object[] Arguments(MethodInfo method, object[] args, PhotonMessageInfo info)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] call = args;
            if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
                call = args.Concat(new object[] { info }).ToArray();
            if (parameters.Length != call.Length)
                return null;
            for (int i = 0; i < call.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (call[i] == null ? type.IsValueType : !type.IsInstanceOfType(call[i]))
                    return null;
            }
            return call;
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRegionListReceived(RegionHandler regionHandler) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
    }
}
