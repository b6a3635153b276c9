/*
 * A NetworkLobbyPlayer subclass whose serialize and deserialize overrides only call the base
 * class, so it adds no synced state of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

public class LobbyPlayer : NetworkLobbyPlayer
{
    void UNetVersion()
    {
    }


    public override bool OnSerialize(NetworkWriter writer,bool forceAll)
    {
        // Returns whatever the base class reports about writing data, so change tracking stays
        // with the base class.
        bool wroteSyncVar = base.OnSerialize(writer, forceAll);
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader,bool initialState)
    {
        base.OnDeserialize(reader, initialState);

    }
}
