/*
 * Declares MeshBuilder in the Assets namespace; it has no members.
 */
using UnityEngine;

namespace Assets {
    public class MeshBuilder {

      

    }
}
