/*
 * Serializable pair of a flat float array of probe values and a probe count.
 */
using UnityEngine;

[System.Serializable]
public class BinaryLightProbes
{
    public float[] ProbesValues;
    public int ProbesCount;
}
