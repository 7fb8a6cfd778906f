/*
 * Serializable wrapper that plays or stops the IReusable returned by Get.
 */
using System;
using UnityEngine;

[Serializable]
public class IVFXCatcher : ComponentCatcher<IReusable>
{
    public void Play()
    {
        Get().Play();
    }

    public void Stop()
    {
        Get().Stop();
    }
}
