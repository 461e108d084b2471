// Stand-ins for the libraries that the game ships with: TextMeshPro (TMPro), MyBox's Singleton and LeanPool
// (Lean.Pool). Only what the mod uses; text is printed, not drawn.
using UnityEngine;

namespace TMPro
{
    public enum FontStyles
    {
        Normal,
        Bold
    }

    public enum TextAlignmentOptions
    {
        Left,
        Center
    }

    public class TMP_FontAsset : Object
    {
    }

    public class TMP_Text : MonoBehaviour
    {
        private string shownText;
        public FontStyles fontStyle;
        public float fontSize = 36f;
        public TextAlignmentOptions alignment;
        public Color color = Color.white;
        public bool extraPadding;
        public bool isOrthographic;
        public TMP_FontAsset font;
        public float outlineWidth;
        public Color outlineColor;

        /// <summary>
        /// The stand-in draws nothing: it prints each text that it is given to show instead.
        /// </summary>
        public string text
        {
            get => shownText;
            set
            {
                shownText = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Debug.Log($"[text] {name} at {transform.position}: {value}");
                }
            }
        }

        /// <summary>
        /// Nothing to do: the stand-in keeps the text but builds no mesh for it.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace MyBox
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// The scene's T, or null.
        /// </summary>
        public static T Instance => FindObjectOfType<T>();
    }
}

namespace Lean.Pool
{
    public static class LeanPool
    {
        public static void Despawn(Component clone) => Despawn(clone.gameObject);

        /// <summary>
        /// Puts the clone back in the pool: it is deactivated, not destroyed.
        /// </summary>
        public static void Despawn(GameObject clone)
        {
            clone.SetActive(false);
            Debug.Log($"[pool] {clone.name} despawned");
        }
    }
}
