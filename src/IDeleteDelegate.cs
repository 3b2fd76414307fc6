/*
 * Contract for an object asked to delete the given cell GameObject.
 */
using UnityEngine;

public interface IDeleteDelegate
{
    void Delete(GameObject cell);
}
