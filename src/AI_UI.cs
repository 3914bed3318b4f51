/*
 * Declares a class whose private constructor takes an AI argument without storing it, and whose
 * Update_PhSync method has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

internal class AI_UI {
    private AI_UI(AI set_ai) {
    }
    internal void Update_PhSync() {
    }
}
