// A small replacement of NGUI's UIGrid (outside code that can't be had), written from the game's
// callers: lays its children out in cells.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>Puts the active children one cell apart in child order: rightwards from the grid's
    /// origin (Horizontal) or downwards (Vertical).</summary>
    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * index, 0f, z)
                : new Vector3(0f, -cellHeight * index, z);
            index++;
        }
    }
}
