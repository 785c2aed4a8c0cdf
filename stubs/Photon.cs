// Stand-in for Photon PUN, the game's network server, written from the game's calls. There is no
// network: the host says which side this client is (PhotonNetwork.isMasterClient), hands in what
// the master sent (PhotonNetwork.received) and reads what this client sent (PhotonNetwork.sent).
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        // once a frame, as a PhotonView does: the master writes, the other client reads what came
        internal override void afterFrame()
        {
            if (PhotonNetwork.isMasterClient || PhotonNetwork.received.Count > 0)
            {
                var stream = new PhotonStream(PhotonNetwork.isMasterClient);
                engine.call(this, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
                if (stream.isWriting)
                {
                    PhotonNetwork.sent = stream.sent;
                }
            }
        }
    }
}

public static class PhotonNetwork
{
    public static bool isMasterClient;
    public static List<object> sent = new List<object>();
    public static readonly Queue<object> received = new Queue<object>();

    // in the room; here, in this scene
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        var instance = (GameObject)Object.Instantiate(Resources.Load(prefabName));
        instance.transform.position = position;
        return instance;
    }
}

public class PhotonStream
{
    public readonly bool isWriting;
    internal readonly List<object> sent = new List<object>();

    public PhotonStream(bool isWriting)
    {
        this.isWriting = isWriting;
    }

    public void SendNext(object value)
    {
        sent.Add(value);
    }

    public object ReceiveNext()
    {
        return PhotonNetwork.received.Dequeue();
    }
}

public class PhotonMessageInfo
{
}
