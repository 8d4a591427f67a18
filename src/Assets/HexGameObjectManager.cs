/*
 * Pools deactivated Hex objects by HexType so that they can be reused instead of recreated.
 * retainHex parks a tile at a holding position, takeHex reactivates the most recently parked tile
 * of the requested type, and quit destroys whatever is still pooled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Assets{
    public class HexGameObjectManager{

        private Dictionary<HexType, LinkedList<Hex>> availableObjects = new Dictionary<HexType, LinkedList<Hex>>();
        
        private Vector3 holdingPosition = new Vector3(0, -90, 0);
        private int MAX_PER_TYPE = 10;

        public HexGameObjectManager(){

        }
        
        /// <summary>
        /// Returns false without touching the tile if it is not a HEX sprite or if its type already
        /// holds 10 tiles. The caller must then dispose of the tile itself.
        /// </summary>
        public bool retainHex(Hex h){
            if (h.getSpriteType() != SpriteType.HEX){
                return false;
            }
            HexType t = h.getHexType();

            if (!availableObjects.ContainsKey(t)){
                availableObjects[t] = new LinkedList<Hex>();
            }
            if (availableObjects[t].Count >= MAX_PER_TYPE){
                return false;
            }
            // AddFirst here and First in takeHex make each pool last-in, first-out.
            availableObjects[t].AddFirst(h);
            h.resetHex();
            h.gameObject.SetActive(false);
            h.transform.position = holdingPosition;
            return true;
        }
        
        /// <summary>
        /// The pools are not emptied afterwards, so destroyed entries remain in the lists.
        /// </summary>
        public void quit(){
            foreach(var type in availableObjects.Values){
                foreach (var h in type){
                    if (h != null){
                        GameObject.Destroy(h.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the type was never pooled or its pool is empty. The tile comes back
        /// active and enabled at the origin.
        /// </summary>
        public Hex takeHex(HexType t){
            
            if (availableObjects.ContainsKey(t) && availableObjects[t].Count > 0){
                Hex h = availableObjects[t].First();
                availableObjects[t].RemoveFirst();
                h.gameObject.SetActive(true);
                h.transform.position = new Vector3(0, 0, 0);
                h.enabled = true;
                return h;
            }

            return null;
        }

    }
}
