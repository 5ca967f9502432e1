using UnityEngine;

namespace SytaTo
{
    /// <summary>
    /// The system clipboard's text (GUIUtility.systemCopyBuffer), never null.
    /// </summary>
    public static class ClipboardHelper
    {
        public static string clipBoard
        {
            get { return GUIUtility.systemCopyBuffer ?? string.Empty; }
        }
    }
}
