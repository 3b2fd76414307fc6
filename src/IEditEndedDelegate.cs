/*
 * Contract for an object told that editing in a cell ended.
 */
using UnityEngine;

public interface IEditEndedDelegate
{
    void EditEnded(GameObject cell);
}
