/*
 * Stores on/off flags for each HexState in a dictionary. setState adds a new entry or overwrites
 * an existing one, and getState reports false for any state that was never set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets {
    public class HexStateManager {
        Dictionary<HexState, bool> states = new Dictionary<HexState, bool>();

        public HexStateManager() {

        }

        public void setState(HexState s, bool state) {
            if (!states.ContainsKey(s)) {
                states.Add(s, state);
            } else {
                states[s] = state;
            }
        }

        public bool getState(HexState s) {
            if (!states.ContainsKey(s)) {
                return false;
            }
            return states[s];
        }
    }
}
