// Stand-in for the Colorful image effects' vignette: it keeps the colour that the game sets; nothing
// is drawn. Not the maker's code.
using UnityEngine;

namespace Colorful
{
    public class BaseEffect : MonoBehaviour { }

    public class FastVignette : BaseEffect
    {
        public Color Color = Color.black;
    }
}
