using System;
using UnityEngine;
using System.Linq;

using System.Text;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class nCurve {

    internal static void PrintCreateInfo(AnimationCurve curve, string curve_name) {
        var strb = new StringBuilder();
        strb.Append("Curve " + curve_name + " keys " + curve.keys.Count() + "\n\n");
        strb.Append("Keyframe k;\n");
        for (int i = 0; i < curve.keys.Length; i++) {
            Keyframe key = curve.keys[i];
            strb.Append("k = new Keyframe(" + key.time + "f," + key.value + "f," + key.inTangent + "f," + key.outTangent + "f);\n");
            strb.Append("k.tangentMode = " + key.tangentMode + ";\n");
            strb.Append(curve_name + ".AddKey(k);\n");
        }
        strb.Append("------------------- END \n");
        Debug.Log(strb);
    }
}
