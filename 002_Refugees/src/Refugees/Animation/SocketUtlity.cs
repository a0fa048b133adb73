using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Animation
{
    /// <summary>
    /// SocketUtlity.cs
    /// Utility to attach something to a known transform around the unity
    /// story board. e.g the sword, the headset, the iron stick, the gears etc.
    /// </summary>
    public class SocketUtlity : MonoBehaviour
    {
        #region editor

        [SerializeField]
        private Transform[] m_sockets;

        #endregion editor

        private Dictionary<string, Transform> sockets;

        private void Awake()
        {
            sockets = new Dictionary<string, Transform>();

            // Sockets are keyed by GameObject name. Two sockets with the same name make Add throw,
            // and a null entry throws too.
            for (int i = 0; i < m_sockets.Length; i++)
                sockets.Add(m_sockets[i].name, m_sockets[i]);
        }

        /// <summary>
        /// Attaches to.
        /// </summary>
        /// <returns><c>true</c>, if to was attached, <c>false</c> otherwise.</returns>
        /// <param name="name">socket name.</param>
        /// <param name="attachment">attachment.</param>
        public bool AttachTo(string name, Transform attachment, bool worldPositionStays)
        {
            // An unknown name leaves the attachment unparented. Before Awake runs, the dictionary
            // is null and this throws.
            if (sockets.ContainsKey(name) == false)
                return false;

            Transform socket = sockets[name];
            // When worldPositionStays is true, the world pose is kept. When false, the local
            // values carry over under the socket.
            attachment.SetParent(socket, worldPositionStays);

            return true;
        }

        /// <summary>
        /// Gets the socket.
        /// </summary>
        /// <returns>The socket.</returns>
        /// <param name="name">socket name.</param>
        public Transform GetSocket(string name)
        {
            if (sockets.ContainsKey(name))
                return sockets[name];
            return null;
        }
    }
}
