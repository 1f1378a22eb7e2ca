/*
 * A Unity component whose Start method only assigns a local text prefix.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class AnalyticsUnityTest : MonoBehaviour
{

    void Start ()
    {

        string ua = "Unity version is ";
    }
}
