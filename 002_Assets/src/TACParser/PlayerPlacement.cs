/*
 * A value type pairing a file name with player ids, with a binary Write/Read pair used by
 * PlayerPlacementParser. The layout is the BinaryWriter length-prefixed string, then an Int32
 * count, then that many Int32 ids.
 */
using System.IO;
using System.Runtime.Serialization;

public struct PlayerPlacement
{
    private string m_fileName;
    private int[] m_playerIds;

    public PlayerPlacement(string filePath, int goalkeeperId, int[] playerIds)
    {
        m_fileName = filePath;
        // The ids are copied into a new array, so later edits to the caller's array do not reach
        // this placement.
        m_playerIds = new int[playerIds.Length];
        for (int i = 0; i < playerIds.Length; ++i)
        {
            m_playerIds[i] = playerIds[i];
        }
    }

    public string FileName { get { return m_fileName; } }

    internal void Write(BinaryWriter writer)
    {
        // Null fields write as an empty name and a zero count, so a default placement still
        // round-trips.
        writer.Write(m_fileName ?? string.Empty);
        int count = m_playerIds != null ? m_playerIds.Length : 0;
        writer.Write(count);
        for (int i = 0; i < count; ++i)
        {
            writer.Write(m_playerIds[i]);
        }
    }

    internal static PlayerPlacement Read(BinaryReader reader)
    {
        PlayerPlacement playerPlacement = new PlayerPlacement();
        playerPlacement.m_fileName = reader.ReadString();
        int count = reader.ReadInt32();
        // Rejects negative counts, and any count the remaining bytes cannot hold, before
        // allocating. For example, 12 bytes left allows at most 3 ids.
        if (count < 0 || count > (reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(int))
        {
            throw new SerializationException("Invalid player count.");
        }
        playerPlacement.m_playerIds = new int[count];
        for (int i = 0; i < count; ++i)
        {
            playerPlacement.m_playerIds[i] = reader.ReadInt32();
        }
        return playerPlacement;
    }
}
