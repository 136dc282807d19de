/*
 * Decodes tactic data laid out as 8 name bytes read as characters, one skipped byte, and 350
 * position bytes in 10 outer groups of 35. Any trailing bytes are stored in m_finalBytes. Each
 * position byte is split into its high and low hex digit to give a Cell's x and z. The three
 * tactic loaders reset and refill the shared static fields, so those fields describe only the
 * latest load. LoadFormationRoleAsset uses none of them and reads no header.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TACParser
{
    private const int c_nameLength = 8;
    private const int c_junkLength = 1;
    /// <summary>
    /// Equals c_numPlayers × 35, the size of the position block.
    /// </summary>
    private const int c_playerLength = 350;
    private const int c_numPlayers = 10;

    private static string m_tacticName = string.Empty;
    private static Dictionary<int, Dictionary<int, Cell>> m_playerPositions = null;
    /// <summary>
    /// //! Size = Total Bytes - c_playerLength - c_nameLength - c_junkLength
    /// </summary>
    private static int[] m_finalBytes = null;

    public static Formation LoadTacticAsset(TextAsset tacticAsset)
    {
        byte[] data = tacticAsset.bytes;

        m_tacticName = string.Empty;
        m_playerPositions = new Dictionary<int, Dictionary<int, Cell>>();
        // Input shorter than 359 bytes (8 + 1 + 350) gives a negative size here, which throws
        // OverflowException.
        m_finalBytes = new int[data.Length - c_playerLength - c_nameLength - c_junkLength];

        int currentByte;
        string hexNotation;

        int currentReadPos = 0;
        for (int i = 0; i < c_nameLength; ++i)
        {
            currentByte = data[currentReadPos++];
            // Each byte becomes one char with no trimming, so padding bytes stay in the name.
            m_tacticName += (char)currentByte;
        }

        currentReadPos++; //! We spot a junk bit, ignore it..

        for (int outer = 0; outer < c_numPlayers; ++outer)
        {
            for (int inner = 0; inner < 35; ++inner)
            {
                if (!m_playerPositions.ContainsKey(inner))
                {
                    m_playerPositions[inner] = new Dictionary<int, Cell>();
                }
                currentByte = data[currentReadPos++];
                hexNotation = string.Format("{0:X2}", currentByte);

                // Splitting the two-digit hex text gives x as the high nibble and z as the low
                // nibble; byte 0x3A gives x 3 and z 10.
                int x = int.Parse(hexNotation.Substring(0, 1), System.Globalization.NumberStyles.AllowHexSpecifier);
                int z = int.Parse(hexNotation.Substring(1, 1), System.Globalization.NumberStyles.AllowHexSpecifier);

                // Indexed inner first, then outer; ReadRawFormationData uses the opposite order.
                m_playerPositions[inner][outer] = new Cell(x, z);
            }
        }
        int finalByte = 0;
        while (currentReadPos < data.Length)
        {
            currentByte = (data[currentReadPos++]);
            m_finalBytes[finalByte] = currentByte;
            finalByte++;
        }
        return new Formation(m_tacticName, m_playerPositions);
    }

    /// <summary>
    /// Every byte becomes a Cell keyed by its offset, with no header. An empty asset gives an empty
    /// dictionary. roleAsset must be non-null, because .bytes is read at once.
    /// </summary>
    public static Dictionary<int, Cell> LoadFormationRoleAsset(TextAsset roleAsset)
    {
        byte[] data = roleAsset.bytes;
        Dictionary<int, Cell> newFormationRole = new Dictionary<int, Cell>();
        {
            int currentByte;
            string hexNotation;
            for (int i = 0; i < data.Length; ++i)
            {
                currentByte = (data[i]);
                hexNotation = string.Format("{0:X2}", currentByte);
                int x = int.Parse(hexNotation.Substring(0, 1), System.Globalization.NumberStyles.AllowHexSpecifier);
                int z = int.Parse(hexNotation.Substring(1, 1), System.Globalization.NumberStyles.AllowHexSpecifier);

                newFormationRole[i] = new Cell(x, z);
            }
        }
        return newFormationRole;
    }

    /// <summary>
    /// Reads raw data (35 players * 10 formation ids)
    /// </summary>
    public static byte[][] ReadRawFormationData(TextAsset tacticAsset)
    {
        byte[] data = tacticAsset.bytes;
        m_tacticName = string.Empty;
        m_finalBytes = new int[data.Length - c_playerLength - c_nameLength - c_junkLength];
        byte currentByte;

        // Returns raw bytes indexed [outer][inner], the transpose of LoadTacticAsset's map.
        // m_playerPositions is left as the previous load set it.
        byte[][] formationData = new byte[c_numPlayers][];

        int currentReadPos = 0;
        for (int i = 0; i < c_nameLength; ++i)
        {
            currentByte = data[currentReadPos++];
            m_tacticName += (char)currentByte;
        }

        currentReadPos++; //! We spot a junk bit, ignore it..

        for (int outer = 0; outer < c_numPlayers; ++outer)
        {
            formationData[outer] = new byte[35];

            for (int inner = 0; inner < 35; ++inner)
            {
                currentByte = data[currentReadPos++];
                formationData[outer][inner] = currentByte;
            }
        }
        int finalByte = 0;
        while (currentReadPos < data.Length)
        {
            currentByte = (data[currentReadPos++]);
            m_finalBytes[finalByte] = currentByte;
            finalByte++;
        }
        return formationData;
    }

    public static Formation LoadTacticFile(string filePath)
    {
        // The StreamReader only supplies its BaseStream, which is read one byte at a time;
        // disposing the reader closes the file.
        using (System.IO.StreamReader reader = new System.IO.StreamReader(filePath))
        {
            m_tacticName = string.Empty;
            m_playerPositions = new Dictionary<int, Dictionary<int, Cell>>();
            m_finalBytes = new int[reader.BaseStream.Length - c_playerLength - c_nameLength - c_junkLength];
            int currentByte;
            string hexNotation;
            for (int i = 0; i < c_nameLength; ++i)
            {
                currentByte = reader.BaseStream.ReadByte();
                m_tacticName += (char)currentByte;
            }

            reader.BaseStream.ReadByte(); //! We spot a junk bit, ignore it..

            for (int outer = 0; outer < c_numPlayers; ++outer)
            {
                for (int inner = 0; inner < 35; ++inner)
                {
                    if (!m_playerPositions.ContainsKey(inner))
                    {
                        m_playerPositions[inner] = new Dictionary<int, Cell>();
                    }
                    currentByte = reader.BaseStream.ReadByte();
                    hexNotation = string.Format("{0:X2}", currentByte);

                    int x = int.Parse(hexNotation.Substring(0, 1), System.Globalization.NumberStyles.AllowHexSpecifier);
                    int z = int.Parse(hexNotation.Substring(1, 1), System.Globalization.NumberStyles.AllowHexSpecifier);

                    m_playerPositions[inner][outer] = new Cell(x, z);
                }
            }
            int finalByte = 0;
            // ReadByte returns -1 at the end of the stream, which ends the trailing-byte loop.
            while ((currentByte = reader.BaseStream.ReadByte()) != -1)
            {
                m_finalBytes[finalByte] = currentByte;
                finalByte++;
            }
            return new Formation(m_tacticName, m_playerPositions);
        }
    }
}
