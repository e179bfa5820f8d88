// Stands in for PUN classic's Photon.PunBehaviour, the base of components that receive PUN's
// callbacks, and PhotonHandler, the component PUN adds to a "PhotonMono" object to dispatch what the
// cloud sends once a frame. Callbacks reach every enabled PunBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        private static readonly List<PunBehaviour> s_Enabled = new List<PunBehaviour>();

        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }

        private void OnEnable()
        {
            s_Enabled.Add(this);
        }

        private void OnDisable()
        {
            s_Enabled.Remove(this);
        }

        internal static void CallAll(Action<PunBehaviour> callback)
        {
            foreach (PunBehaviour behaviour in s_Enabled.ToArray())
            {
                callback(behaviour);
            }
        }
    }
}

internal class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.Service();
    }
}
