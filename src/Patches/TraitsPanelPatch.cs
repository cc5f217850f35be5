/*
 * After TraitsManager.CreateTraits, the panel's name text, or a localized fallback, is joined with
 * every trait label into one sentence-separated message. That message interrupts speech and is
 * recorded in LastAnnounced with no duplicate check, so every call speaks.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Reads the character-traits panel in full when its traits are created.
    /// </summary>
    [HarmonyPatch(typeof(TraitsManager), "CreateTraits")]
    public static class TraitsPanelPatch
    {
        private static void Postfix(TraitsManager __instance)
        {
            string header = __instance.nameTXT != null ? UIHeadingReader.Clean(__instance.nameTXT.text) : null;
            if (string.IsNullOrEmpty(header))
                header = Loc.Get("traits_header");

            string[] traits = CollectTraits(__instance.traitContainer);
            // With header H and traits Brave and Calm, the message is "H. Brave. Calm"; with no
            // traits it is "H. " followed by traits_empty.
            string message = traits.Length == 0
                ? header + ". " + Loc.Get("traits_empty") : header + ". " + string.Join(". ", traits);

            // Recording the message lets other announcers that compare against LastAnnounced skip
            // repeating it.
            AccessStateManager.LastAnnounced = message;
            DebugLogger.Log(LogCategory.Handler, "Traits", string.Format("{0} trait(s): {1}", traits.Length, message));
            ScreenReader.Say(message, true);
        }

        /// <summary>
        /// Walks the container's children and collects the label of each TraitLineUI.
        /// </summary>
        private static string[] CollectTraits(Transform container)
        {
            if (container == null)
                return new string[0];

            System.Collections.Generic.List<string> visible = new System.Collections.Generic.List<string>();
            // Children are read in hierarchy order, whether or not they are active; only those
            // with a TraitLineUI, a label and non-empty cleaned text are kept.
            for (int i = 0; i < container.childCount; i++)
            {
                TraitLineUI line = container.GetChild(i).GetComponent<TraitLineUI>();
                if (line == null || line.label == null)
                    continue;
                string value = UIHeadingReader.Clean(line.label.text);
                if (!string.IsNullOrEmpty(value))
                    visible.Add(value);
            }
            return visible.ToArray();
        }
    }
}
