// Stand-in for ThreeEyedGames.Decal, the decal component from the game's decal library; the
// plug-in only sets the material it projects.
using UnityEngine;

namespace ThreeEyedGames
{
    public class Decal : MonoBehaviour
    {
        public Material Material;
    }
}
