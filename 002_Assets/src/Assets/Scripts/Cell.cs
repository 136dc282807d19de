/*
 * Holds an integer grid coordinate with value equality. Equals and the == and != operators compare
 * both coordinates, GetHashCode combines them, and AsVector2 turns the pair into a float vector
 * for Unity math.
 */
using UnityEngine;

public struct Cell
{
    private int m_x;
    public int X
    {
        get { return m_x; }
        set { m_x = value; }
    }

    private int m_y;
    public int Y
    {
        get { return m_y; }
        set { m_y = value; }
    }

    public Cell(int x, int y)
    {
        m_x = x;
        m_y = y;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
 
        if (!(obj is Cell))
            return false;

        Cell otherCell = (Cell)obj;
        return (m_x == otherCell.m_x && m_y == otherCell.m_y);
    }

    public override int GetHashCode()
    {
        // XOR gives mirrored cells the same hash, e.g. (2,3) and (3,2) both give 1, and every cell
        // with equal coordinates gives 0.
        return m_x ^ m_y;
    }

    public Vector2 AsVector2()
    {
        return new Vector2(m_x, m_y);
    }

    public static bool operator==(Cell cellA, Cell cellB)
    {
        return cellA.X == cellB.X && cellA.Y == cellB.Y;
    }

    public static bool operator!=(Cell cellA, Cell cellB)
    {
        return !(cellA == cellB);
    }
}
