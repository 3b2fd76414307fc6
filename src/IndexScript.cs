/*
 * Attaches a public integer index, settable in the Inspector, to a GameObject.
 */
using UnityEngine;

public class IndexScript : MonoBehaviour
{
    public int index;
}
