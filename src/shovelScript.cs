/*
 * When Animeted is called, logs a message and passes this GameObject to onAnimComplete if it is
 * set.
 */
using UnityEngine;
using System;

public class shovelScript : MonoBehaviour {

    public Action<GameObject> onAnimComplete{get;set;}

    public void Animeted()
    {

        Debug.Log("animComplete");

        if (onAnimComplete != null)
            onAnimComplete(gameObject);
    }
}
