/*
 * Builds three parallel string tables and answers lookups from the one that matches the stored
 * language. Get calls Initialize itself if it runs first. A lookup falls back from the chosen
 * table to English and then to the key itself. The stored language changes only when
 * RefreshLanguage runs, and Main hooks that method to the language-change event once the game's
 * TranslationManager exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoteriesAccess
{
    // Spoken feedback for the blind mod UI is localised through this.
    //
    // Every string lives here as plain English, Spanish and Chinese. The language
    // is read live from the game's TranslationManager, so whatever language the
    // player runs the game in decides which dictionary speaks.
    public static class Loc
    {
        /// <summary>
        /// Set at the end of Initialize, so a lookup made before Main's startup still builds the
        /// tables first.
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Starts as English, so any lookup before RefreshLanguage reads the English table. Only
        /// "en", "es" and "zh-CN" are ever stored here, and these match the cases in
        /// GetCurrentDictionary.
        /// </summary>
        private static string _currentLang = "en";

        /// <summary>
        /// Add writes one entry into each table under the same key, so a key that is present in one
        /// table is present in all three.
        /// </summary>
        private static readonly Dictionary<string, string> _english = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _spanish = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _chinese = new Dictionary<string, string>();

        /// <summary>
        /// Can be called more than once, because Add assigns by indexer and overwrites entries
        /// instead of throwing on duplicate keys. If TranslationManager does not exist yet, the
        /// language resolves to English here and is corrected later by RefreshLanguage.
        /// </summary>
        public static void Initialize()
        {
            InitializeStrings();
            RefreshLanguage();
            _initialized = true;
        }

        public static void RefreshLanguage()
        {
            // The default branch keeps the field limited to the three supported codes.
            switch (GetGameLanguage())
            {
                case "es": _currentLang = "es"; break;
                case "zh-CN": _currentLang = "zh-CN"; break;
                default: _currentLang = "en"; break;
            }
        }

        /// <summary>
        /// Lookup order is the current table, then English, then the key itself, so a missing key
        /// is spoken as its identifier: Get("no_such_key") returns "no_such_key".
        /// </summary>
        public static string Get(string key)
        {
            if (!_initialized) Initialize();
            if (GetCurrentDictionary().TryGetValue(key, out string value)) return value;
            if (_english.TryGetValue(key, out string english)) return english;
            return key;
        }

        // Localise a format string and substitute its arguments.
        public static string Get(string key, params object[] args)
        {
            // The key is localised first and the result is used as the format template. For
            // example, "dict_tab_count" with ("All", 5) in English gives "All. 5 entries.".
            string s = Get(key);
            // A template with more placeholders than arguments throws FormatException, and the
            // catch returns the raw template. For example, "status_hunger" ("Hunger: {0} of {1}.")
            // given one argument is spoken with its braces left in.
            try { return string.Format(s, args); }
            catch { return s; }
        }

        private static string GetGameLanguage()
        {
            // No manager yet means English. The next RefreshLanguage call asks again.
            var t = TranslationManager.Instance;
            if (t == null) return "en";

            // Only Spanish and Simplified Chinese have their own tables, and every other game
            // language is read out with the English strings.
            switch (t.GetCurrentLanguage())
            {
                case TranslationManager.Language.ES_Espanol: return "es";
                case TranslationManager.Language.ZHCN_Chinese: return "zh-CN";
                default: return "en";
            }
        }

        private static Dictionary<string, string> GetCurrentDictionary()
        {
            switch (_currentLang)
            {
                case "es": return _spanish;
                case "zh-CN": return _chinese;
                default: return _english;
            }
        }

        /// <summary>
        /// Each key is supplied in all three languages at once. A placeholder such as {0} has to
        /// appear in every translation, or that language drops the value when the string is
        /// formatted.
        /// </summary>
        private static void Add(string key, string english, string spanish, string chinese)
        {
            _english[key] = english;
            _spanish[key] = spanish;
            _chinese[key] = chinese;
        }

        /// <summary>
        /// Keys are matched by string at the call sites, so a key renamed here without changing its
        /// callers makes Get speak the key name instead.
        /// </summary>
        private static void InitializeStrings()
        {
            // ===== Mod housekeeping =====
            Add("mod_loaded", "CoteriesAccess loaded. F1 for help.",
                "CoteriesAccess cargado. F1 para ayuda.",
                "CoteriesAccess 已加载。按 F1 查看帮助。");

            // Spoken on F1. Of the keys it lists, Main.ProcessGlobalHotkeys handles F1, F2, F3 and
            // F12, so this text needs updating whenever those bindings change.
            Add("help_keys",
                "Key bindings: F1 help. F2 repeat focused element. F3 repeat last dialogue line. F12 debug mode. H status: hunger and remaining actions. "
                + "Navigate menus with arrow keys, confirm with Enter. In the log (L key): K and I read lines, U first, O last. "
                + "In the glossary (J key): left and right arrows switch tabs, up and down move through entries, Enter reads an entry.",
                "Atajos: F1 ayuda. F2 repetir elemento enfocado. F3 repetir última línea de diálogo. F12 modo depuración. H estado: ansia y acciones restantes. "
                + "Navega los menús con las flechas, confirma con Enter. En el registro (tecla L): K e I leen líneas, U la primera, O la última. "
                + "En el glosario (tecla J): flechas izquierda y derecha cambian de pestaña, arriba y abajo recorren las entradas, Enter lee una entrada.",
                "快捷键：F1 帮助；F2 重读当前焦点；F3 重读上一句对话；F12 调试模式；H 朗读饥饿值和剩余行动。"
                + "使用方向键浏览菜单，按回车确认。在对话记录中，按 K 读下一行，I 读上一行，U 读第一行，O 读最后一行。"
                + "在词典中，使用左右方向键切换标签页，上下方向键移动条目，按回车朗读条目。");

            Add("focus_none", "Nothing focused.", "Nada enfocado.", "当前没有焦点。");
            Add("line_pause", "Ellipsis.", "Puntos suspensivos.", "省略号。");
            // DialogueMemory.Repeat uses this as the prefix when the stored speaker name contains
            // no letter. It speaks "no_dialogue" when no line is stored.
            Add("unknown_speaker", "Unknown", "Desconocido", "未知");
            Add("no_dialogue", "No recent dialogue.", "No hay diálogo reciente.", "没有最近的对话。");

            // Dialogue choices.
            Add("responding_to", "Responding to: {0}.", "Respondes a: {0}.", "正在回应：{0}。");
            Add("choices_available", "Choose a response. {0} options. Use arrow keys.",
                "Elige una respuesta. {0} opciones. Usa las flechas.",
                "请选择一个回应，共 {0} 个选项。使用方向键浏览。");
            Add("choice_disabled_hunger", "not available, too hungry", "no disponible, demasiada hambre", "不可用，饥饿值过高");
            Add("choice_disabled", "not available", "no disponible", "不可用");

            // ===== Name entry =====
            Add("field_focused", "Name field. {0}. Press Enter to edit.",
                "Campo de nombre. {0}. Pulsa Enter para editar.",
                "姓名输入框。{0}。按回车编辑。");
            Add("editing_start", "Editing. Type the name, then press Enter to confirm.",
                "Editando. Escribe el nombre y pulsa Enter para confirmar.",
                "正在编辑。输入姓名后按回车确认。");
            Add("field_empty", "empty", "vacío", "空白");
            Add("deleted", "deleted", "borrado", "已删除");
            Add("input_done", "Done. {0}. Press down for Accept.",
                "Listo. {0}. Flecha abajo para Aceptar.",
                "完成。{0}。按向下方向键移到确认按钮。");
            // This key and name_default_hint take the default name as {0}. The _plain variant has
            // no placeholder.
            Add("field_focused_default", "Name field. Default name {0}. Press Enter to edit.",
                "Campo de nombre. Nombre por defecto {0}. Pulsa Enter para editar.",
                "姓名输入框。默认姓名是 {0}。按回车编辑。");
            Add("field_content", "Field: {0}.", "Campo: {0}.", "输入内容：{0}。");
            Add("space", "space", "espacio", "空格");
            Add("name_default_hint", "Press Accept for the default name, {0}, or type your own.",
                "Pulsa Aceptar para el nombre por defecto, {0}, o escribe uno.",
                "直接选择确认将使用默认姓名 {0}；也可以输入自定义姓名。");
            Add("name_default_hint_plain", "Press Accept for the default name, or type your own.",
                "Pulsa Aceptar para el nombre por defecto, o escribe uno.",
                "直接选择确认将使用默认姓名；也可以输入自定义姓名。");

            // ===== Debug =====
            Add("debug_on", "Debug mode enabled.", "Modo depuración activado.", "调试模式已开启。");
            Add("debug_off", "Debug mode disabled.", "Modo depuración desactivado.", "调试模式已关闭。");

            // ===== Log =====
            Add("log_open", "Log. {0} lines. Press K and I to read, U for first, O for last.",
                "Registro. {0} líneas. Pulsa K e I para leer, U la primera, O la última.",
                "对话记录，共 {0} 行。按 K 读下一行，I 读上一行，U 读第一行，O 读最后一行。");
            Add("log_empty", "Log. Empty.", "Registro. Vacío.", "对话记录为空。");
            Add("log_closed", "Log closed.", "Registro cerrado.", "对话记录已关闭。");
            // log_quest takes two arguments and log_quest_name takes one. Passing a single value
            // to log_quest would hit the format fallback and speak the braces.
            Add("log_quest", "Current quest: {0}. {1}", "Misión actual: {0}. {1}", "当前任务：{0}。{1}");
            Add("log_quest_name", "Current quest: {0}.", "Misión actual: {0}.", "当前任务：{0}。");
            Add("log_start", "Start of log.", "Principio del registro.", "已到记录开头。");
            Add("log_end", "End of log.", "Final del registro.", "已到记录末尾。");

            // ===== Dictionary =====
            Add("dict_updated", "Dictionary updated: {0}.", "Diccionario actualizado: {0}.", "词典已更新：{0}。");
            // DictionaryTabPatch passes the tab name and its child count. A count of zero selects
            // dict_tab_empty instead, which takes only the name.
            Add("dict_tab_count", "{0}. {1} entries.", "{0}. {1} entradas.", "{0}。共 {1} 个条目。");
            Add("dict_tab_empty", "{0}. Empty.", "{0}. Vacía.", "{0}。没有条目。");
            // These are the names for the AllTab, NewTab and UnreadTab classes. Any other tab
            // class is spoken by its type name.
            Add("tab_all", "All", "Todas", "全部");
            Add("tab_new", "New", "Nuevas", "新增");
            Add("tab_unread", "Unread", "No leídas", "未读");

            // ===== Quest offer =====
            Add("quest_offer", "Quest: {0}. {1}", "Misión: {0}. {1}", "任务：{0}。{1}");
            Add("quest_can_start", "You can start it. Press Enter to accept.",
                "Puedes empezarla. Pulsa Enter para aceptar.",
                "可以开始此任务。按回车接受。");
            Add("quest_no_turn", "You cannot start it right now.",
                "No puedes empezarla ahora.", "现在无法开始此任务。");
            Add("quest_demo", "Not available in the demo.", "No disponible en la demo.", "试玩版中不可用。");

            // ===== Settings =====
            Add("set_text_size", "Dialogue text size", "Tamaño del texto de diálogo", "对话文本大小");
            Add("set_typing_speed", "Typing speed", "Velocidad de escritura", "文字显示速度");
            Add("set_resolution", "Resolution", "Resolución", "分辨率");
            Add("set_language", "Language", "Idioma", "语言");
            Add("set_options_center", "Dialogue options in center", "Opciones de diálogo en el centro", "对话选项居中");
            Add("set_dynamic_bg", "Dynamic backgrounds", "Fondos dinámicos", "动态背景");
            Add("set_fullscreen", "Fullscreen", "Pantalla completa", "全屏");
            Add("set_master_vol", "Master volume", "Volumen general", "主音量");
            Add("set_music_vol", "Music volume", "Volumen de música", "音乐音量");
            Add("set_sfx_vol", "Sound effects volume", "Volumen de efectos", "音效音量");
            Add("set_ambience_vol", "Ambience volume", "Volumen de ambiente", "环境音量");
            Add("value_on", "on", "activado", "开启");
            Add("value_off", "off", "desactivado", "关闭");

            // ===== Status (H) =====
            Add("status_hunger", "Hunger: {0} of {1}.", "Ansia: {0} de {1}.", "饥饿值：{0}，上限 {1}。");
            Add("status_hunger_nomax", "Hunger: {0}.", "Ansia: {0}.", "饥饿值：{0}。");
            // Three keys take the place of a plural rule: callers pick the none, one or many form
            // by count, and only the many form takes {0}.
            Add("status_quests_none", "No more quests you can start this night.",
                "No puedes empezar más misiones esta noche.", "今晚不能再开始任务。");
            Add("status_quests_one", "You can start 1 more quest this night.",
                "Puedes empezar 1 misión más esta noche.", "今晚还能开始 1 个任务。");
            Add("status_quests_many", "You can start {0} more quests this night.",
                "Puedes empezar {0} misiones más esta noche.", "今晚还能开始 {0} 个任务。");
            Add("status_night", "Night {0} of {1}.", "Noche {0} de {1}.", "第 {0} 夜，共 {1} 夜。");
            Add("status_unavailable", "Status not available right now.",
                "Estado no disponible ahora.", "目前无法读取状态。");
            Add("traits_header", "Traits", "Rasgos", "特质");
            Add("traits_empty", "No traits yet.", "Aún no tienes rasgos.", "尚未获得特质。");

            // Pause and new night.
            Add("pause_menu", "Paused.", "Pausa.", "已暂停。");
            Add("night_new", "New night.", "Nueva noche.", "新的一夜开始了。");
            Add("night_quests_one", "You can start 1 quest tonight.",
                "Puedes empezar 1 misión esta noche.", "今晚可以开始 1 个任务。");
            Add("night_quests_many", "You can start {0} quests tonight.",
                "Puedes empezar {0} misiones esta noche.", "今晚可以开始 {0} 个任务。");

            // ===== Systems menu =====
            Add("open_store_shadows", "Shadows of New York on Steam. Opens the store page in your browser.",
                "Shadows of New York en Steam. Abre la página de la tienda en el navegador.",
                "Vampire: The Masquerade - Shadows of New York 的 Steam 商店页面。将在浏览器中打开。");
            // Spoken by CreditsScenePatch when the credits controller starts.
            Add("credits_opened", "Credits. Hold Escape for 3 seconds to return to the menu.",
                "Créditos. Mantén Escape 3 segundos para volver al menú.",
                "制作人员名单。按住 Esc 键 3 秒返回菜单。");
        }
    }
}
