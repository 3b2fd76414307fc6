/*
 * Contract for an object told which cell GameObject was clicked.
 */
using UnityEngine;

public interface IClickedDelegate
{
    void CellClicked(GameObject cell);
}
