/*
 * Flattens light-probe spherical harmonics to floats and back, and copies a stream into a byte
 * array.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System.IO;

public static class Serializer {
	public static float[] SerializeSH(SphericalHarmonicsL2[] probes) {
        List<float> list = new List<float>();
        for (int j = 0; j < probes.Length; j++) {
            for (int k = 0; k < 3; k++) {
                for (int i = 0; i < 9; i++) {
                    // Each probe takes 27 floats, 3 channels of 9 coefficients, so probe j,
                    // channel k, coefficient i sits at j*27 + k*9 + i.
                    list.Add(probes[j][k, i]);
                }
            }
        }
        return list.ToArray();
    }

    public static SphericalHarmonicsL2[] DeSerializeSH(float[] array) {
        int index = 0;
        // Integer division drops any trailing partial probe: 60 floats give 2 probes, leaving 6
        // values unused.
        SphericalHarmonicsL2[] ret = new SphericalHarmonicsL2[array.Length / 27];
        for (int j = 0; j < ret.Length; j++) {
            for (int k = 0; k < 3; k++) {
                for (int i = 0; i < 9; i++) {
                    ret[j][k, i] = array[index];
                    index++;
                }
            }
        }
        return ret;
    }

    public static byte[] ToBytes(this Stream input) {
        var buffer = new byte[16 * 1024];
        using (var ms = new MemoryStream()) {
            int read;
            // Copies in 16 KB chunks from the stream's current position until Read returns 0.
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }
}
