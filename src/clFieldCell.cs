/*
 * Records one grid cell: its sprite, indices i and j, type, selection flag and the mover taken
 * from the sprite. IsRelated decides whether two cells count as matching.
 */
using UnityEngine;

public class clFieldCell
{
    public enum CellType { BLOB0 = 0, BLOB1 = 1, BLOB2 = 2, BLOB3 = 3, JEWEL = 4, STAR = 5 };

    public GameObject sprite;
    public int i;
    public int j;
    public CellType type;
    public bool selected;
    public clGameObjectMover mover;

    public clFieldCell(GameObject sprite, int i, int j, CellType cellType)
    {
        this.sprite = sprite;
        this.i = i;
        this.j = j;
        this.type = cellType;
        this.mover = sprite.GetComponent<clGameObjectMover>();
    }

    /// <summary>
    /// Jewels and stars never match anything, not even another jewel or star. Blobs match only
    /// blobs of the same number.
    /// </summary>
    public bool IsRelated(clFieldCell otherFieldCell)
    {
        if (type == CellType.JEWEL || otherFieldCell.type == CellType.JEWEL || type == CellType.STAR || otherFieldCell.type == CellType.STAR)
        {
            return false;
        }

        return type == otherFieldCell.type;
    }
}
