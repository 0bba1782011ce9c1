// Stand-in for Photon PUN, the game's network server: local, no network. Each step prints one line
// and its callback reaches the scene's behaviours at once.
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

public class RoomOptions { }

public class TypedLobby { }

public static class PhotonNetwork
{
    public static bool ConnectUsingSettings(string gameVersion)
    {
        System.Console.WriteLine("Photon: connected with game version " + gameVersion);
        System.Console.WriteLine("Photon: joined the lobby");
        Engine.Broadcast("OnJoinedLobby");
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        System.Console.WriteLine("Photon: joined room " + roomName);
        Engine.Broadcast("OnJoinedRoom");
        return true;
    }
}
