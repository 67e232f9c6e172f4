// Stand-in for PUN 2's PhotonView, [PunRPC], RpcTarget, PhotonMessageInfo, IPunObservable, PhotonStream and
// MonoBehaviourPunCallbacks: view ids, ownership, RPCs found by name and run on the local copy.
// Not here: observed components are never serialized (no stream is sent), buffering for late joiners,
// ownership options (TransferOwnership always takes effect), RpcTarget.MasterClient and the other targets.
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
        AllBuffered,
        AllViaServer
    }

    public struct PhotonMessageInfo
    {
        public readonly double SentServerTime;

        public PhotonMessageInfo(double sentServerTime)
        {
            SentServerTime = sentServerTime;
        }
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonStream
    {
        readonly Queue<object> data = new Queue<object>();

        public bool IsWriting { get; }
        public void SendNext(object obj) => data.Enqueue(obj);
        public object ReceiveNext() => data.Dequeue();
    }

    public class PhotonView : MonoBehaviour
    {
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly Dictionary<int, int> lastIds = new Dictionary<int, int>();

        [NonSerialized] int viewId;
        [NonSerialized] int ownerActorNr;
        [NonSerialized] int creatorActorNr;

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

        public static PhotonView Find(int viewId) => views.TryGetValue(viewId, out PhotonView view) && view != null ? view : null;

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
            if (views.TryGetValue(viewId, out PhotonView registered) && registered == this)
                views.Remove(viewId);
        }

        internal void Register(int id, int actorNr)
        {
            OnEngineDestroy();
            viewId = id;
            ownerActorNr = creatorActorNr = actorNr;
            views[id] = this;
        }

        // a player left: the objects it made are destroyed, those it owned go back to the room
        internal static void ActorLeft(int actorNr)
        {
            foreach (PhotonView view in views.Values.Where(v => v != null).ToList())
            {
                if (view.creatorActorNr == actorNr)
                    Destroy(view.gameObject);
                else if (view.ownerActorNr == actorNr)
                    view.ownerActorNr = 0;
            }
        }

        // actorNr * 1000 + n (1-999): the first free n above the actor's last, else the lowest; so an id given out for an
        // object that appears next frame is not given again meanwhile
        internal static int AllocateId(int actorNr)
        {
            lastIds.TryGetValue(actorNr, out int last);
            IEnumerable<int> order = Enumerable.Range(last + 1, 999 - last).Concat(Enumerable.Range(1, last));
            int next = order.FirstOrDefault(n => Find(actorNr * 1000 + n) == null);
            if (next == 0)
                throw new InvalidOperationException("Actor " + actorNr + " has all 999 view ids in use");
            lastIds[actorNr] = next;
            return actorNr * 1000 + next;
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
                Debug.LogError("RPC " + methodName + ": view " + viewId + " has no [PunRPC] method of that name taking " + args.Length + " argument(s)");
        }

        // the arguments, with the PhotonMessageInfo appended where the method declares it last; null if they don't fit
        static object[] Arguments(MethodInfo method, object[] args, PhotonMessageInfo info)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo))
                return args.Concat(new object[] { info }).ToArray();
            return parameters.Length == args.Length ? args : null;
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
