/*
 * Holds every piece of interface text under a string key, each key paired with a Hebrew and an
 * English wording, and hands back the wording for the language currently chosen. The static flag
 * He is the only state shared with callers: T reads it on every call, so flipping it changes every
 * later lookup but not text a caller already holds. T finds the pair in the static table W, picks
 * one side by He, and fills any {0}-style gaps from its arguments. Has lets a caller check that a
 * key exists, because T gives no error for a missing key. Some Hebrew entries embed U+200E
 * left-to-right marks so that paths, rates and numbers keep their order inside right-to-left text.
 */
using System.Collections.Generic;

namespace SolleBex.Ui;

// The interface words, each kept in Hebrew (the first word) and in English
// (the second word).
public static class Words
{
    // Which language the window is in right now: Hebrew while on, English while
    // off. On by default.
    public static bool He { get; set; } = true;

    /// <summary>
    /// Needed because T returns the key itself for an unknown key, so from T's result alone a
    /// missing entry can't be told apart from a real one. The table is built with the default
    /// string comparer, so the match is exact and case-sensitive: "Title" is not found even though
    /// "title" is.
    /// </summary>
    public static bool Has(string key) => W.ContainsKey(key);

    /// <summary>
    /// The word for a key in the current language, with its {0} gaps filled
    /// from args. A key that is not in the list comes back as it is.
    /// </summary>
    public static string T(string key, params object[] args)
    {
        // On a miss the key comes back exactly as passed, and any args are ignored rather than
        // formatted into it. For example, T("nope", 3) returns "nope", which keeps the window
        // readable instead of throwing.
        if (!W.TryGetValue(key, out var w)) return key;
        // He is read here, at call time, with no cached copy, so the same key gives a different
        // string before and after the language switch. Every entry is a pair holding both
        // wordings, so there is no fallback from one language to the other.
        string s = He ? w.he : w.en;
        // With no arguments the stored text is returned untouched, so braces in it are never
        // parsed. With arguments, string.Format uses the current culture for numbers and throws a
        // FormatException when the text names a gap beyond the arguments given. For example,
        // T("drv.two.x", "D:") fails on its {1}, while T("scanning", 3, 10) with He off gives
        // "Scanning: 3 of 10". A null passed as the only argument binds as the array itself, so
        // args.Length would then throw.
        return args.Length == 0 ? s : string.Format(s, args);
    }

    // Each word appears once per language, next to any other word it goes with.
    private static readonly Dictionary<string, (string he, string en)> W = new()
    {
        ["title"]    = ("ממיר פלאייר", "SolleBex"),
        ["sub"]      = ("מתקן סרטים שהטלוויזיה לא מנגנת טוב, וממיר דיסקים לקובץ: מוסיף פס קול Dolby Digital או Dolby Digital Plus ליד DTS או TrueHD, יוצר מחדש ב-HEVC את התמונה של סרטי VC-1, ומאפשר לבחור פסי קול, כתוביות, פרקים ותוספות",
                        "Fixes films the TV can't play well, and turns discs into files: " +
                        "adds a Dolby Digital or Dolby Digital Plus track beside DTS or TrueHD, " +
                        "makes the picture of VC-1 films again in HEVC, and lets you choose " +
                        "the sound tracks, subtitles, chapters and extras"),
        ["folder"]   = ("תיקייה", "Folder"),
        ["folder.hint"] = ("לדוגמה \\\\NAS\\Multimedia\\Movies", "For example \\\\NAS\\Multimedia\\Movies"),
        ["pick"]     = ("בחירת תיקייה", "Choose a folder"),
        ["pickFiles"] = ("בחירת קבצים", "Choose files"),

        // The disc drive, for a Blu-ray or DVD disc itself.
        ["drive.btn"] = ("כונן דיסקים", "Disc drive"),
        ["drv.none.t"] = ("אין כונן דיסקים במחשב", "No disc drive on this computer"),
        ["drv.none.x"] = ("כדי לקרוא דיסק צריך כונן CD, DVD או Blu-ray. דיסק שהועתק במלואו לתיקייה נקרא כמו כל תיקייה",
                          "Reading a disc needs a CD, DVD or Blu-ray drive. A disc copied whole to a " +
                          "folder is read like any folder"),
        ["drv.empty.t"] = ("אין דיסק בכונן", "No disc in the drive"),
        ["drv.empty.x"] = ("מכניסים דיסק לכונן, מחכים שהמחשב יזהה אותו ולוחצים שוב",
                           "Put a disc in the drive, wait until the computer sees it, and press again"),
        ["drv.two.t"] = ("יש דיסק בשני כוננים", "There is a disc in two drives"),
        ["drv.two.x"] = ("איזה דיסק לקרוא? בראשון: {0}. בשני: {1}",
                         "Which disc to read? In the first: {0}. In the second: {1}"),
        ["drv.out.t"] = ("הקבצים החדשים יישמרו בתיקייה אחרת", "The new files are saved in another folder"),
        ["drv.out.x"] = ("על דיסק אי אפשר לכתוב, לכן הקבצים מהדיסק נשמרים בתיקייה שבוחרים במחשב או ברשת",
                         "A disc can't be written to, so the files from it are saved in a folder you " +
                         "choose on the computer or the network"),
        ["drv.out.go"] = ("בחירת תיקייה", "Choose a folder"),
        ["t.drv.read"] = ("קורא את הדיסק", "Reading the disc"),

        ["need.drive"] = ("העתקה מהדיסק לקובץ MKV", "Copied off the disc into an MKV file"),
        ["pickFiles.kind"] = ("סרטים", "Films"),
        ["scan"]     = ("סריקה", "Scan"),
        ["scanning"] = ("סורק: {0} מתוך {1}", "Scanning: {0} of {1}"),
        ["found"]    = ("נמצאו {0} סרטים לתיקון מתוך {1}", "{0} films to fix out of {1}"),
        ["none"]     = ("כל הסרטים בתיקייה הזו כבר מתנגנים טוב בטלוויזיה", "Every film in this folder already plays well on the TV"),
        ["empty"]    = ("בוחרים תיקייה של סרטים ולוחצים על סריקה. אפשר גם לגרור לכאן תיקייה או קבצים", "Choose a folder of films and press Scan. You can also drag a folder or files here"),
        ["all"]      = ("בחירת הכול", "Select all"),
        ["noneSel"]  = ("ניקוי הבחירה", "Clear the selection"),
        ["stop"]     = ("עצירה", "Stop"),
        ["note"]     = ("הקובץ החדש נכנס למקום של המקורי, והמקורי עובר לתיקיית המקוריים שליד הקובץ (\u200E_originals). פלאייר לא מציג את התיקייה הזו",
                        "The new file takes the original's place, and the original moves into the " +
                        "_originals folder beside it. Miterex doesn't show that folder"),

        // What is wrong with a file and what will be made from it.
        ["need.dts"]   = ("הוספת {0} ליד DTS", "Add {0} beside DTS"),
        ["need.dtsSwap"] = ("המרת DTS ל-{0}", "DTS turned into {0}"),
        ["need.truehd"] = ("הוספת {0} ליד TrueHD", "Add {0} beside TrueHD"),
        ["need.truehdSwap"] = ("המרת TrueHD ל-{0}", "TrueHD turned into {0}"),
        ["need.dd"]    = ("הוספת {0} ליד {1}", "Add {0} beside {1}"),
        ["need.ddSwap"] = ("המרת {1} ל-{0}", "{1} turned into {0}"),
        ["need.atmosKeep"] = ("Atmos: נשאר בפס ה-TrueHD המקורי", "Atmos: stays in the original TrueHD track"),
        ["need.atmosLost"] = ("Atmos: נשאר רק בקובץ המקורי", "Atmos: kept in the original file only"),
        ["need.vc1"]   = ("יצירת התמונה מחדש ב-HEVC: הטלוויזיה לא מציגה VC-1 (לוקח יותר זמן)",
                          "The picture made again in HEVC: the TV doesn't show VC-1 (takes longer)"),

        ["st.wait"]  = ("ממתין", "Waiting"),
        ["st.run"]   = ("ממיר {0}%", "Converting {0}%"),
        ["st.ok"]    = ("הושלם", "Done"),
        ["st.stopped"] = ("נעצר", "Stopped"),
        ["st.fail"]  = ("נכשל", "Failed"),
        ["err.write"] = ("אין הרשאת כתיבה לתיקייה של הקובץ", "No permission to write in the file's folder"),
        ["err.check"] = ("הקובץ החדש לא עבר את הבדיקה, והמקורי לא נגעו בו", "The new file failed the check; the original was not touched"),
        ["err.ffmpeg"] = ("ההמרה נכשלה", "The conversion failed"),
        ["note.enc"] = ("התמונה נוצרה מחדש ב-{1} ({0})", "The picture was made again in {1} ({0})"),
        ["enc.nvidia"] = ("כרטיס מסך NVIDIA", "NVIDIA graphics"),
        ["enc.intel"] = ("שבב Intel", "Intel graphics"),
        ["enc.amd"]  = ("כרטיס מסך AMD", "AMD graphics"),
        ["enc.windows"] = ("המקודד של Windows", "Windows' encoder"),
        ["enc.soft"] = ("בתוכנה, לאט", "in software, slowly"),
        ["noff.t"]   = ("חסר FFmpeg", "FFmpeg is missing"),
        ["noff.x"]   = ("התיקייה ffmpeg עם ffmpeg.exe ו-ffprobe.exe צריכה להיות ליד הכלי", "The ffmpeg folder with ffmpeg.exe and ffprobe.exe must be beside the tool"),
        ["ask.t"]    = ("להמיר {0} סרטים?", "Convert {0} films?"),
        ["ask.x"]    = ("כל סרט נכתב מחדש במלואו, וזה לוקח זמן, בעיקר בשיתוף ברשת. אפשר לעצור באמצע: הסרט שבעבודה נשאר כמו שהיה",
                        "Each film is written again whole, which takes time, mostly on a network share. " +
                        "You can stop midway: the film being worked on stays as it was"),
        ["ask.go"]   = ("המרה", "Convert"),
        ["ask.no"]   = ("ביטול", "Cancel"),
        ["ok"]       = ("הבנתי", "OK"),
        ["done.t"]   = ("ההמרה הסתיימה", "The conversion finished"),
        ["done.x"]   = ("הושלמו {0}, נכשלו {1}", "{0} done, {1} failed"),

        ["trk.noAudio"] = ("אין פסי קול בקובץ", "The file has no sound tracks"),
        ["trk.mine"] = ("רק השפות שלי ({0})", "My languages only ({0})"),

        // The new sound track, said in the words of its own switch: on when it
        // is written, off when it is not, whatever sort of first track it is.
        ["ed.n.add.t"] = ("יתווסף פס קול חדש: {0}", "A new sound track is added: {0}"),
        ["ed.n.add.x"] = ("הטלוויזיה לא מנגנת {1}, ולכן נוצר מהפס הזה פס {0} שנכנס לקובץ לידו ונבחר כברירת המחדל. הפס המקורי נשאר בקובץ כמו שהוא",
                          "The TV doesn't play {1}, so a {0} track is made from this one, goes into " +
                          "the file beside it and becomes the default. The original track stays in " +
                          "the file as it is"),
        ["ed.n.swap.t"] = ("הפס יומר ל-{0}", "This track is turned into {0}"),
        ["ed.n.swap.x"] = ("הטלוויזיה לא מנגנת {1}, ולכן הפס הזה יומר ל-{0}. כך נקבע בהגדרות: הפס המקורי לא נכנס לקובץ החדש. הקובץ המקורי נשמר כמו שהוא",
                          "The TV doesn't play {1}, so this track is turned into {0}. As the settings " +
                          "say, the original track is not written into the new file. The original file " +
                          "is kept as it is"),
        ["ed.n.off.t"] = ("לא יתווסף פס קול חדש", "No new sound track is added"),
        ["ed.n.offSwap.t"] = ("הפס יישאר כמו שהוא", "The track stays as it is"),
        ["ed.n.off.x"] = ("בלי פס חדש, הטלוויזיה לא תשמיע את פס ה-{0} הזה", "Without a new track, the TV won't play this {0} track"),
        ["ed.n.on"]  = ("פעיל", "On"),
        ["ed.n.off"] = ("כבוי", "Off"),
        ["ed.n.def"] = ("ברירת מחדל", "Default"),
        ["need.noAdd"] = ("בלי פס קול חדש", "No new sound track"),

        // My languages, chosen once and remembered: on discs only the sound
        // tracks and subtitles in those languages are kept, and the first (the
        // film's own) track always stays.
        ["langs"]    = ("השפות שלי", "My languages"),
        ["langs.tip"] = ("בדיסק Blu-ray יש לפעמים עשרות פסי קול וכתוביות בשפות שונות. מדיסקים נשמרים רק אלה שבשפות האלה (ופס הקול הראשון, המקורי של הסרט), והקובץ יוצא קטן יותר. בסרט רגיל זה קורה רק בלחיצה על \"רק השפות שלי\" בעריכת הסרט",
                        "A Blu-ray disc sometimes holds dozens of sound tracks and subtitles in " +
                        "many languages. From discs only those in these languages are kept (and " +
                        "the first sound track, the film's own), so the file comes out smaller. " +
                        "In a plain film it happens only when you press \"My languages only\" in " +
                        "the film's editor"),
        ["langs.pick"] = ("בחירת שפות", "Choose languages"),
        ["langs.remove"] = ("להסיר את {0}", "Remove {0}"),
        ["langs.none"] = ("לא נבחרה שפה: כל פסי הקול והכתוביות נשמרים",
                          "No language chosen: every sound track and subtitle is kept"),
        ["lp.title"] = ("השפות שלי", "My languages"),
        ["lp.sub"]   = ("בוחרים אחת או כמה. בדיסקים נשמרים רק פסי הקול והכתוביות בשפות האלה, ובסרטים הן נבחרות בכפתור \"רק השפות שלי\"",
                        "Choose one or several. On discs only the sound tracks and subtitles in " +
                        "these languages are kept, and in films the \"My languages only\" button " +
                        "picks them"),
        ["lp.search"] = ("חיפוש שפה", "Find a language"),
        ["lp.chosen"] = ("נבחרו {0}", "{0} chosen"),
        ["lp.chosen0"] = ("לא נבחרה שפה", "No language chosen"),
        ["lp.clear"] = ("ניקוי הבחירה", "Clear"),
        ["lp.nothing"] = ("אין שפה כזו ברשימה", "No such language in the list"),

        ["need.bd"]  = ("המרת Blu-ray ל-MKV", "Blu-ray to MKV"),
        ["need.bdts"] = ("המרת Blu-ray ל-MKV ויצירת התמונה מחדש ב-HEVC (VC-1)",
                         "Blu-ray to MKV, the picture made again in HEVC (VC-1)"),
        ["need.dvd"] = ("המרת DVD ל-MKV", "DVD to MKV"),
        ["need.extras"] = ("ועוד {0} תוספות", "and {0} extras"),
        ["disc.btn"] = ("בחירת תוכן", "Choose what"),
        ["disc.t"]   = ("מה להמיר מהדיסק", "What to convert from the disc"),
        ["disc.x"]   = ("הסרט הראשי נבחר מראש. כל תוספת שנבחרת נשמרת כקובץ משלה בתיקייה Extras שליד הסרט",
                        "The main film is chosen already. Every extra you choose is saved as its own " +
                        "file in an Extras folder beside the film"),
        ["disc.main"] = ("הסרט הראשי", "The main film"),
        ["disc.extra"] = ("תוספת {0}", "Extra {0}"),
        ["disc.min"] = ("{0} דקות", "{0} minutes"),
        ["disc.ch"]  = ("{0} פרקים", "{0} chapters"),
        ["disc.langs"] = ("שפות: {0}", "Languages: {0}"),
        ["disc.chapters"] = ("לשמור את הפרקים", "Keep the chapters"),
        ["disc.locked"] = ("הדיסק נעול ולכן לא נקרא", "The disc is locked, so it is not read"),
        ["st.title"] = ("כותר {0} מתוך {1}: {2}%", "Title {0} of {1}: {2}%"),
        ["err.space"] = ("אין מספיק מקום פנוי בתיקייה", "Not enough free room in the folder"),
        ["note.extras"] = ("נשמרו גם {0} תוספות", "{0} extras saved too"),
        ["note.disc"] = ("הדיסק עבר לתיקיית המקוריים", "The disc moved into the originals folder"),
        ["eta.m"]    = ("עוד כ-{0} דקות", "About {0} minutes left"),
        ["eta.s"]    = ("עוד פחות מ-2 דקות", "Under 2 minutes left"),
        ["size"]     = ("{0} GB", "{0} GB"),
        ["save"]     = ("איפה לשמור", "Where to save"),
        ["save.here"] = ("במקום המקורי", "In the original's place"),
        ["save.there"] = ("בתיקייה אחרת", "In another folder"),
        ["fmt"]      = ("פורמט לכולם", "Format for all"),
        ["fmt.same"] = ("כמו המקור", "As the original"),
        ["fmt.allTip"] = ("הפורמט של הקובץ החדש לכל הסרטים ברשימה, וגם לסרטים שיימצאו אחר כך. בכל סרט אפשר לבחור אחרת בשורה שלו",
                          "The new file's format for every film in the list, and for films found " +
                          "later. Each film can have its own in its row"),
        ["fmt.tip"] = ("באיזה פורמט לשמור את הקובץ החדש של הסרט הזה",
                       "The format this film's new file is saved in"),
        ["fmt.chip"] = ("נשמר כ-{0}", "Saved as {0}"),
        ["fmt.loss"] = ("כתוביות תמונה לא נשמרות ב-{0}", "Picture subtitles aren't kept in {0}"),
        ["fmt.loss0"] = ("כתוביות לא נשמרות ב-{0}", "Subtitles aren't kept in {0}"),
        ["fmt.enc"]  = ("התמונה נוצרת מחדש ב-{0}", "The picture is made again in {0}"),
        ["fmt.hdrKept"] = ("סרטי HDR נשארו בפורמט שלהם: {0}", "HDR films kept in their own format: {0}"),

        ["fmt.more"]    = ("עוד", "More"),
        ["fmt.moreTip"] = ("עוד פורמטים\nMOV, AVI, WebM, קטע כ-GIF, וקידוד התמונה (H.265, H.264, AV1): נפתח מסך הפורמט של הסרט",
                           "More formats\nMOV, AVI, WebM, a piece as a GIF, and the picture's coding " +
                           "(H.265, H.264, AV1): opens the film's Format screen"),
        ["save.pick"] = ("בחירת תיקייה", "Choose a folder"),
        ["note.there"] = ("הקובץ החדש נשמר בתיקייה שבחרת, באותו מבנה תיקיות כמו במקור, והמקורי נשאר כמו שהוא",
                          "The new file is saved in the folder you chose, in the same folders as the " +
                          "original, and the original stays as it is"),
        ["noOut.t"]  = ("לא נבחרה תיקייה", "No folder chosen"),
        ["noOut.x"]  = ("בוחרים תיקייה שבה יישמרו הקבצים החדשים, או שומרים במקום המקורי",
                        "Choose a folder for the new files, or save them in the original's place"),
        ["cn.t"]     = ("התחברות לשיתוף ברשת", "Connect to the network share"),
        ["cn.x"]     = ("המחשב הזה יכול רק לקרוא מהשיתוף ולא לכתוב אליו. מתחברים עם שם המשתמש והסיסמה של ה-NAS, וההמרה ממשיכה מאותו סרט. הסיסמה לא נשמרת בכלי",
                        "This computer can only read from the share, not write to it. Connect with " +
                        "the NAS user name and password, and the conversion goes on from the same " +
                        "film. The tool doesn't keep the password"),
        ["cn.user"]  = ("שם משתמש", "User name"),
        ["cn.pass"]  = ("סיסמה", "Password"),
        ["cn.go"]    = ("התחברות", "Connect"),
        // The one Windows gives when the machine already connects to the server
        // with another name.
        ["cn.e.other"] = ("Windows כבר מחובר לשרת הזה בשם משתמש אחר",
                          "Windows is already connected to this server with another user name"),
        ["cn.e.pass"] = ("שם המשתמש או הסיסמה לא נכונים", "The user name or the password is wrong"),
        ["cn.e.any"] = ("ההתחברות לא הצליחה", "The connection failed"),
        ["showAll"]  = ("להציג את כל הסרטים (לעריכת כתוביות)", "Show every film (to edit subtitles)"),
        ["ok.film"]  = ("לא צריך תיקון", "Needs no fix"),

        // The file's own tracks, seen and chosen before the film is fixed.
        ["subs.btn"] = ("תמונה, שמע וכתוביות", "Picture, sound and subtitles"),
        ["subs.chip"] = ("שמע וכתוביות: נבחרו", "Sound and subtitles: chosen"),
        ["subs.none"] = ("אין כתוביות בקובץ. אפשר להוסיף קובץ כתוביות",
                         "The file has no subtitles. You can add a subtitle file"),
        ["subs.lang"] = ("שפה (קוד, למשל heb או eng)", "Language (a code, like heb or eng)"),
        ["subs.name"] = ("השם שמוצג בנגן", "The name the player shows"),
        ["subs.default"] = ("ברירת מחדל", "Default"),
        ["subs.forced"] = ("מאולצות", "Forced"),
        ["ed.a.forced"] = ("מאולץ", "Forced"),
        ["subs.add"] = ("הוספת קובץ כתוביות", "Add a subtitle file"),
        ["subs.save"] = ("שמירה", "Save"),
        ["subs.filter"] = ("קובצי כתוביות", "Subtitle files"),

        // Everything about one film, in one window.
        ["ed.t"]     = ("עריכת הסרט", "Edit the film"),
        ["ed.tab.v"] = ("תצוגה", "Picture"),
        ["ed.tab.a"] = ("שמע", "Sound"),
        ["ed.tab.s"] = ("כתוביות", "Subtitles"),
        ["ed.tab.c"] = ("פרקים", "Chapters"),
        ["ed.tab.f"] = ("פורמט", "Format"),
        ["tip.ed.tab.f"]    = ("פורמט\nבאיזה סוג קובץ לשמור את הסרט, ומה כל סוג שומר",
                               "Format\nThe kind of file the film is saved as, and what each kind keeps"),
        ["tip.ed.fmt.pick"] = ("נשמר כ-{0}\nכך נבחר במסך הפורמט",
                               "Saved as {0}\nAs chosen on the Format screen"),
        ["ed.fo.t"]  = ("הפורמט של הקובץ החדש", "The new file's format"),
        ["ed.fo.x"]  = ("באיזה סוג קובץ לשמור את הסרט. MKV ו-MP4 אפשר לבחור גם בשורה של הסרט ברשימה",
                        "The kind of file the film is saved as. MKV and MP4 can be chosen in " +
                        "the film's row in the list too"),
        ["ed.fo.plain"] = ("{0}", "{0}"),
        ["ed.fo.own"] = ("{0} - כמו המקור", "{0} - as the original"),
        ["ed.fo.ownx"] = ("הקובץ החדש נשאר באותו סוג כמו המקור", "The new file stays the same kind as the original"),
        ["ed.fo.ownxc"] = ("הקובץ החדש נשאר באותו סוג כמו המקור. קובץ {0} לא שומר פרקים",
                           "The new file stays the same kind as the original. A {0} file keeps no chapters"),
        ["ed.fo.mkv"] = ("שומר הכול: כל סוגי פסי הקול והכתוביות, הפרקים והגופנים המצורפים. הטלוויזיה מנגנת אותו",
                        "Keeps everything: every kind of sound track and subtitle, the chapters " +
                        "and attached fonts. The TV plays it"),
        ["ed.fo.mp4"] = ("נפתח כמעט בכל מכשיר ונגן. כתוביות טקסט ופרקים נשמרים בו, אבל לא כתוביות תמונה של Blu-ray וגופנים מצורפים",
                        "Opens on almost any device and player. Text subtitles and chapters are " +
                        "kept in it, but not a Blu-ray's picture subtitles or attached fonts"),
        ["ed.fo.mov"] = ("הסוג של Apple: נפתח במק, באייפון ובתוכנות עריכה. כתוביות טקסט ופרקים נשמרים בו. פסי קול DTS ו-TrueHD נוצרים מחדש כ-Dolby Digital",
                        "Apple's kind: opens on Macs, iPhones and video editors. Text subtitles " +
                        "and chapters are kept in it. DTS and TrueHD sound tracks are made again " +
                        "as Dolby Digital"),
        ["ed.fo.avi"] = ("סוג ישן שנגנים ישנים מכירים. בלי כתוביות ובלי פרקים. תמונה ב-H.265 נוצרת מחדש ב-H.264",
                        "An old kind that old players know. No subtitles and no chapters. An H.265 " +
                        "picture is made again in H.264"),
        ["ed.fo.webm"] = ("סוג פתוח ובחינם, לדפדפנים ולאתרים: התמונה נוצרת מחדש ב-AV1 והקול ב-Opus. כתוביות טקסט ופרקים נשמרים. לוקח זמן",
                        "An open, free kind for browsers and websites: the picture is made again " +
                        "in AV1 and the sound in Opus. Text subtitles and chapters are kept. " +
                        "Takes time"),
        ["ed.fo.gif"] = ("קטע קצר מהסרט כתמונה זזה, בלי קול. נשמר ליד הסרט, והסרט עצמו לא משתנה",
                        "A short piece of the film as a moving picture, with no sound. Saved beside " +
                        "the film, and the film itself doesn't change"),
        ["ed.fo.hdrNo"] = ("לא זמין בסרט HDR: התמונה הייתה נוצרת מחדש וה-HDR היה הולך לאיבוד",
                        "Not available for an HDR film: the picture would be made again and the HDR lost"),
        ["ed.fo.vt"] = ("קידוד התמונה", "The picture's coding"),
        ["ed.fo.vx"] = ("כמו המקור: התמונה מועתקת כמו שהיא, בלי לאבד איכות ובמהירות. קידוד אחר יוצר אותה מחדש, וזה לוקח זמן",
                        "As the original: the picture is copied as it is, with no loss and " +
                        "quickly. Another coding makes it again, which takes time"),
        ["ed.fo.v.same"] = ("כמו המקור: {0}", "As the original: {0}"),
        ["tip.ed.fo.v.same"] = ("כמו המקור\nהתמונה מועתקת כמו שהיא, בלי לאבד איכות",
                        "As the original\nThe picture is copied as it is, with no loss"),
        ["tip.ed.fo.v.hevc"] = ("H.265 (HEVC)\nקובץ קטן באיכות גבוהה. הטלוויזיה מנגנת אותו",
                        "H.265 (HEVC)\nA small file at high quality. The TV plays it"),
        ["tip.ed.fo.v.h264"] = ("H.264\nנפתח בכל מכשיר, גם ישן. הקובץ גדול יותר, ובלי HDR",
                        "H.264\nOpens on any device, old ones too. The file is larger, and has no HDR"),
        ["tip.ed.fo.v.av1"] = ("AV1\nקידוד פתוח ובחינם, והקובץ הקטן ביותר. נוצר במעבד ולוקח זמן רב, וטלוויזיות ישנות לא מנגנות אותו",
                        "AV1\nAn open, free coding, and the smallest file. Made by the processor " +
                        "and takes long; older TVs don't play it"),
        ["ed.fo.v.must"] = ("קובץ {0} לא מחזיק תמונה ב-{1}, ולכן היא נוצרת מחדש ב-{2}",
                        "A {0} file can't hold a {1} picture, so it is made again in {2}"),
        ["ed.fo.v.hdr"] = ("בסרט HDR התמונה נשארת כמו שהיא, כדי לא לאבד את ה-HDR",
                        "In an HDR film the picture stays as it is, so the HDR isn't lost"),
        ["ed.fo.g.t"] = ("הקטע ל-GIF", "The piece for the GIF"),
        ["ed.fo.g.x"] = ("מאיפה בסרט, כמה זמן ובאיזה רוחב. 12 תמונות בשנייה, בלי קול",
                        "Where in the film, how long and how wide. 12 pictures a second, no sound"),
        ["ed.fo.g.from"] = ("מתחיל ב-", "Starts at"),
        ["ed.fo.g.fromx"] = ("שעות:דקות:שניות, למשל 0:12:30", "Hours:minutes:seconds, e.g. 0:12:30"),
        ["ed.fo.g.bad"] = ("הזמן לא מובן, או אחרי סוף הסרט", "The time isn't clear, or is past the film's end"),
        ["ed.fo.g.play"] = ("לצפות בקטע", "Watch the piece"),
        ["ed.fo.g.len"] = ("אורך", "Length"),
        ["ed.fo.g.w"] = ("רוחב", "Width"),
        ["ed.fo.g.sec"] = ("{0} שניות", "{0} s"),
        ["ed.fo.g.px"] = ("{0} פיקסלים", "{0} px"),
        ["ed.fo.disc"] = ("דיסק נשמר כ-MKV, אלא אם בוחרים כאן אחרת", "A disc is saved as MKV, unless you choose otherwise here"),
        ["ed.fo.enc"] = ("התמונה נוצרת מחדש, ולכן הקובץ החדש הוא MKV, אלא אם בוחרים כאן אחרת",
                        "The picture is made again, so the new file is an MKV, unless you choose otherwise here"),
        ["ed.fo.out"] = ("הקובץ החדש, {0}", "The new file, {0}"),
        ["ed.fo.o.a"] = ("פסי קול: {0}", "Sound tracks: {0}"),
        ["ed.fo.o.s"] = ("כתוביות: {0}", "Subtitles: {0}"),
        ["ed.fo.o.c"] = ("פרקים: {0}", "Chapters: {0}"),
        ["ed.fo.o.c0"] = ("הפרקים לא נשמרים", "The chapters aren't kept"),
        ["ed.fo.o.lost"] = ("כתוביות תמונה שלא נשמרות: {0}", "Picture subtitles not kept: {0}"),
        ["ed.fo.o.att"] = ("הגופנים המצורפים לא נשמרים", "The attached fonts aren't kept"),
        ["ed.fo.o.pic"] = ("התמונה בלבד", "The picture only"),
        ["ed.fo.o.v"] = ("תמונה: {0}", "Picture: {0}"),
        ["ed.fo.o.vc"] = ("תמונה: נוצרת מחדש ב-{0}", "Picture: made again in {0}"),
        ["ed.fo.o.am"] = ("פסי קול שנוצרים מחדש: {0}", "Sound tracks made again: {0}"),
        ["ed.fo.o.s0"] = ("בלי כתוביות", "No subtitles"),
        ["ed.fo.o.gif"] = ("קטע של {0} שניות, בלי קול", "A {0} second piece, no sound"),
        ["ed.fo.lostx"] = ("כדי לשמור את כתוביות התמונה, בוחרים MKV", "To keep the picture subtitles, choose MKV"),
        ["ed.c.t"]   = ("פרקים", "Chapters"),
        ["ed.c.x"]   = ("נקודות בסרט שהנגן קופץ אליהן. אפשר לשנות לכל פרק את השם ואת זמן ההתחלה, להוסיף פרקים, למחוק וליצור פרקים קבועים",
                        "Points in the film the player jumps to. Each chapter's name and start can be " +
                        "changed; chapters can be added, deleted, or made at fixed times"),
        ["ed.c.cant"] = ("קובץ {0} לא יכול לשמור פרקים, ולכן שינויים כאן לא ייכתבו",
                        "A {0} file can't hold chapters, so changes here aren't written"),
        ["ed.c.none"] = ("אין פרקים בסרט הזה", "This film has no chapters"),
        ["ed.c.noneNow"] = ("כל הפרקים נמחקו. הקובץ החדש ייכתב בלי פרקים", "All the chapters are deleted. The new file is written without chapters"),
        ["ed.c.add"] = ("הוספת פרק", "Add a chapter"),
        ["ed.c.every"] = ("פרק כל", "A chapter every"),
        ["ed.c.min"] = ("{0} דקות", "{0} min"),
        ["ed.c.number"] = ("מספור השמות", "Number the names"),
        ["ed.c.pics"] = ("הצגת תמונות", "Show pictures"),
        ["ed.c.noPics"] = ("הסתרת התמונות", "Hide the pictures"),
        ["ed.up"]    = ("למעלה", "Up"),
        ["ed.down"]  = ("למטה", "Down"),
        ["ed.open"]  = ("פתיחה", "Open"),
        ["ed.close"] = ("סגירה", "Close"),
        ["ed.drag"]  = ("גרירה לשינוי הסדר", "Drag to reorder"),
        ["ed.n.addS"] = ("ממנו ייווצר גם פס {0}", "A {0} track is made from it too"),
        ["ed.n.swapS"] = ("הוא יוחלף בפס {0}", "It is replaced by a {0} track"),
        ["tip.ed.open"] = ("פתיחת הכרטיס\nמציג את השפה, השם ושאר ההגדרות של הפס",
                        "Open the card\nShows the track's language, name and its other settings"),
        ["tip.ed.close"] = ("סגירת הכרטיס", "Close the card"),
        ["tip.ed.drag"] = ("גרירה לשינוי הסדר\nגוררים את הכרטיס למעלה או למטה, בעכבר או באצבע. Esc מחזיר אותו למקומו",
                        "Drag to reorder\nDrag the card up or down with the mouse or a finger. Esc puts it back"),
        ["ed.o.orig"] = ("חזרה לסדר של הקובץ", "Back to the file's order"),
        ["ed.u.aOrder"] = ("פסי הקול חזרו לסדר של הקובץ", "The sound tracks are in the file's order again"),
        ["ed.u.sOrder"] = ("הכתוביות חזרו לסדר של הקובץ", "The subtitles are in the file's order again"),
        ["ed.n.first"]  = ("ראשון בקובץ", "First in the file"),
        ["ed.n.place"] = ("מקום בקובץ", "Place in the file"),
        ["ed.n.after"] = ("אחרי {0}", "After {0}"),
        ["ed.n.instead"] = ("במקום {0}", "In place of {0}"),
        ["ed.c.clear"] = ("מחיקת כל הפרקים", "Delete all chapters"),
        ["ed.c.start"] = ("התחלה", "Start"),
        ["ed.c.startx"] = ("שעות:דקות:שניות", "hours:minutes:seconds"),
        ["ed.c.len"] = ("אורך", "Length"),
        ["ed.c.name"] = ("שם", "Name"),
        ["ed.c.namex"] = ("השם שהנגן מציג לפרק", "The name the player shows for the chapter"),
        ["ed.c.del"] = ("מחיקת הפרק", "Delete the chapter"),
        ["ed.c.n"]   = ("פרק {0}", "Chapter {0}"),
        ["ed.c.out"] = ("בקובץ החדש", "In the new file"),
        ["ed.c.count"] = ("{0} פרקים", "{0} chapters"),
        ["ed.c.same"] = ("כמו בקובץ", "As in the file"),
        ["ed.c.same0"] = ("בלי פרקים, כמו בקובץ", "No chapters, as in the file"),
        ["ed.c.zero"] = ("בלי פרקים", "No chapters"),
        ["ed.u.del"] = ("פרק {0} נמחק", "Chapter {0} deleted"),
        ["ed.u.clear"] = ("כל הפרקים נמחקו", "All the chapters were deleted"),
        ["ed.u.every"] = ("הפרקים הוחלפו בפרק כל {0} דקות", "The chapters were replaced by one every {0} min"),
        ["ed.u.number"] = ("השמות של הפרקים מוספרו", "The chapters' names were numbered"),
        ["ed.u.orig"] = ("הפרקים חזרו לאלה של הקובץ", "The chapters are the file's again"),
        ["ed.c.mb"] = ("שמות מ-MusicBrainz", "Names from MusicBrainz"),
        ["ed.u.mb"] = ("השמות של הפרקים נלקחו מ-{0}", "The chapters' names were taken from {0}"),
        ["ed.c.src"] = ("מקור", "Original"),
        ["ed.c.play"] = ("ניגון מכאן", "Play from here"),
        ["play.wait"] = ("מכין את הקטע לניגון", "Getting the part ready to play"),
        ["play.bad"] = ("לא ניתן לנגן את הקטע הזה", "This part can't be played"),
        ["play.end"] = ("הסרט הסתיים", "The film has ended"),
        ["play.play"] = ("ניגון", "Play"),
        ["play.pause"] = ("השהיה", "Pause"),
        ["mb.sync"] = ("סנכרון", "Sync"),
        ["mb.u.sync"] = ("השירים הותאמו לפרקים לפי האורך", "The songs were matched to the chapters by their lengths"),
        ["mb.u.move"] = ("השיר עבר לפרק {0}", "The song moved to chapter {0}"),
        ["ch.play"] = ("ניגון מתחילת הפרק", "Play from the chapter's start"),
        ["play.seek"] = ("מיקום בסרט", "Place in the film"),
        ["mb.u.same"] = ("השירים כבר בפרקים המתאימים להם", "The songs are already in the chapters that fit them"),
        ["mb.t"] = ("שמות לפרקים מ-MusicBrainz", "Chapter names from MusicBrainz"),
        ["mb.x"] = ("מחפש את ההופעה במאגר הפתוח MusicBrainz ונותן לכל פרק את השם של השיר שלו. הזמנים של הפרקים לא משתנים, ואפשר לכתוב או לשנות כל שם כאן",
                        "Finds the concert in the open MusicBrainz database and names each " +
                        "chapter after its song. The chapters' times stay as they are, and " +
                        "any name can be typed or changed right here"),
        ["mb.hint"] = ("האמן ושם ההופעה", "The artist and the concert's name"),
        ["mb.search"] = ("חיפוש", "Search"),
        ["mb.empty"] = ("כותבים את האמן ואת שם ההופעה ולוחצים על חיפוש", "Type the artist and the concert's name, then press Search"),
        ["mb.searching"] = ("מחפש ב-MusicBrainz", "Searching MusicBrainz"),
        ["mb.found"] = ("נמצאו {0} תוצאות. אלה שיש בהן שירים כמספר הפרקים מופיעות ראשונות",
                        "{0} found. Those with as many songs as there are chapters come first"),
        ["mb.none"] = ("לא נמצאה הופעה בשם הזה", "No concert of that name was found"),
        ["mb.e.net"] = ("אין חיבור ל-MusicBrainz", "MusicBrainz can't be reached"),
        ["mb.e.busy"] = ("MusicBrainz עמוס כרגע", "MusicBrainz is busy right now"),
        ["mb.e.bad"] = ("התשובה של MusicBrainz לא נקראה", "MusicBrainz's answer couldn't be read"),
        ["mb.e.gone"] = ("ההופעה הזו כבר לא נמצאת ב-MusicBrainz", "This release is no longer on MusicBrainz"),
        ["mb.pickOne"] = ("בוחרים הופעה מהרשימה כדי לראות את השמות ליד הפרקים",
                          "Choose a release from the list to see the names beside the chapters"),
        ["mb.loading"] = ("קורא את השירים", "Reading the songs"),
        ["mb.noTracks"] = ("אין שירים בהופעה הזו ב-MusicBrainz", "MusicBrainz lists no songs for this release"),
        ["mb.tracks"] = ("{0} שירים", "{0} songs"),
        ["mb.tracksSame"] = ("{0} שירים, כמספר הפרקים", "{0} songs, as many as the chapters"),
        ["mb.live"] = ("הופעה חיה", "Live"),
        ["mb.all"] = ("הכול", "All"),
        ["mb.disc"] = ("דיסק {0}", "Disc {0}"),
        ["mb.fit"] = ("האורך מתאים ב-{0} מתוך {1} פרקים", "The length matches in {0} of {1} chapters"),
        ["mb.fitNone"] = ("ב-MusicBrainz אין אורכים לשירים האלה, ולכן הם לפי הסדר", "MusicBrainz has no lengths for these songs, so they go in order"),
        ["mb.from"] = ("השיר הראשון בפרק {0}", "The first song is in chapter {0}"),
        ["mb.skip"] = ("פרק 1 מתחיל מהשיר ה-{0}", "Chapter 1 starts at song {0}"),
        ["mb.earlier"] = ("השירים פרק אחד קודם", "The songs a chapter earlier"),
        ["mb.later"] = ("השירים פרק אחד אחר כך", "The songs a chapter later"),
        ["mb.col.ch"] = ("פרק ואורך", "Chapter and length"),
        ["mb.col.song"] = ("השם החדש", "The new name"),
        ["mb.keepNone"] = ("נשאר בלי שם", "Stays without a name"),
        ["mb.keepL"] = ("נשאר:", "Stays:"),
        ["mb.outL"] = ("בלי פרק:", "No chapter:"),
        ["mb.edit"] = ("עריכת השם", "Edit the name"),
        ["mb.back"] = ("חזרה לשם המקורי", "Back to the original name"),
        ["mb.box"] = ("שם הפרק", "The chapter's name"),
        ["mb.orig"] = ("השם המקורי: {0}", "The original name: {0}"),
        ["mb.u.back"] = ("השם חזר להיות המקורי", "The name is the original one again"),
        ["mb.u.hid1"] = ("השם שכתבת לפרק {0} מוסתר עכשיו מתחת לשיר, ויחזור כשהשיר יזוז", "Your name for chapter {0} is under a song now, and comes back when the song moves"),
        ["mb.u.hidN"] = ("השמות שכתבת לפרקים {0} מוסתרים עכשיו מתחת לשירים, ויחזרו כשהשירים יזוזו", "Your names for chapters {0} are under songs now, and come back when the songs move"),
        ["mb.save"] = ("שמירה", "Save"),
        ["mb.resume"] = ("ממשיך מהעבודה שנשמרה ב-", "Continuing the work saved on"),
        ["mb.over"] = ("התחלה מחדש", "Start over"),
        ["mb.u.over"] = ("העבודה שנשמרה נמחקה, ומתחילים מחדש", "The saved work was let go, starting over"),
        ["ed.u.mbSaved"] = ("ההתאמה של השירים לפרקים נשמרה, ואפשר להמשיך בה אחר כך", "The songs matched to the chapters are saved, to go on with later"),
        ["mb.agree"] = ("האורך של השיר כמו של הפרק", "The song is as long as the chapter"),
        ["mb.use"] = ("שימוש בשמות", "Use the names"),
        ["mb.cc0"] = ("המידע מ-MusicBrainz, מאגר מוזיקה פתוח (CC0)", "The data is from MusicBrainz, an open music database (CC0)"),
        ["ed.help"] = ("הסבר על המסך הזה", "About this screen"),
        ["ed.fmt"] = ("נשמר כ-{0}", "Saved as {0}"),
        ["ed.tracks"] = ("{0} פסי קול · {1} כתוביות", "{0} sound tracks · {1} subtitles"),
        ["ed.noLang"] = ("בלי שפה", "No language"),
        ["ed.unknown"] = ("לא ידוע", "Not known"),
        ["ed.file"] = ("כל הקובץ", "whole file"),
        ["ed.bits"]  = ("{0} ביט", "{0} bit"),
        ["ed.chip.hevc"] = ("נוצרת מחדש ב-HEVC", "made again in HEVC"),
        ["ed.chip.v"] = ("תמונה: {0}", "Picture: {0}"),
        ["ed.chip.c"] = ("פרקים: {0}", "Chapters: {0}"),
        ["ed.chip.c0"] = ("בלי פרקים", "No chapters"),
        ["ed.chip.a"] = ("פסי קול מומרים: {0}", "Sound tracks converted: {0}"),
        ["ed.v.t"]   = ("התמונה בקובץ", "The picture in the file"),
        ["ed.v.x"]   = ("כך התמונה שמורה היום. אפשר להשאיר אותה כמו שהיא, או לשנות את הקידוד, את הגודל ואת יחס התצוגה",
                        "This is how the picture is stored today. Keep it as it is, or change its " +
                        "coding, its size and its shape"),
        ["ed.v.none"] = ("אין תמונה בקובץ הזה", "This file has no picture"),
        ["ed.f.codec"] = ("קידוד", "Coding"),
        ["ed.f.res"]   = ("רזולוציה", "Resolution"),
        ["ed.f.dar"]   = ("יחס תצוגה", "Shape"),
        ["ed.f.sar"]   = ("צורת הנקודה", "Pixel shape"),
        ["ed.f.square"] = ("ריבועית", "Square"),
        ["ed.f.nsq"] = ("לא ריבועית {0}", "Not square {0}"),
        ["ed.f.fps"]   = ("תמונות בשנייה", "Frames a second"),
        ["ed.f.depth"] = ("עומק צבע", "Colour depth"),
        ["ed.f.hdr"]   = ("טווח דינמי", "Dynamic range"),
        ["ed.f.rate"]  = ("קצב נתונים", "Bit rate"),
        ["ed.f.scan"]  = ("סריקה", "Scan"),
        ["ed.f.len"]   = ("אורך", "Length"),
        ["ed.f.ch"]    = ("ערוצים", "Channels"),
        ["ed.f.sr"]    = ("דגימה", "Sampling"),
        ["ed.f.bitsA"] = ("עומק", "Depth"),
        ["ed.scan.p"]  = ("רציפה", "Progressive"),
        ["ed.scan.i"]  = ("שזורה", "Interlaced"),
        ["ed.v.pic"]   = ("התמונה בקובץ החדש", "The picture in the new file"),
        ["ed.v.keep"]  = ("כמו שהיא", "As it is"),
        ["ed.v.keepx"] = ("מועתקת בדיוק כמו שהיא: בלי לאבד איכות ובלי זמן המרה. כמעט תמיד זו הבחירה הנכונה",
                          "Copied exactly as it is: no quality lost and no conversion time. Almost always the right choice"),
        ["ed.v.enc"]   = ("יצירה מחדש ב-HEVC", "Made again in HEVC"),
        ["ed.v.encx"]  = ("כרטיס המסך של המחשב מקודד את התמונה מחדש. זה לוקח זמן, ומתאים לקובץ קטן יותר או לתמונה שהטלוויזיה לא מציגה",
                          "The computer's graphics card codes the picture again. It takes time, and " +
                          "suits a smaller file or a picture the TV doesn't show"),
        ["ed.v.vc1"]   = ("הטלוויזיה לא מציגה VC-1, ולכן התמונה הזו תמיד נוצרת מחדש ב-HEVC",
                          "The TV doesn't show VC-1, so this picture is always made again in HEVC"),
        ["ed.v.hdr"]  = ("התמונה ב-{0}: זה נשמר רק כשהיא מועתקת כמו שהיא, ולכן כאן אין יצירה מחדש או הקטנה",
                          "The picture is in {0}: that is kept only when it is copied as it is, so it " +
                          "can't be made again or smaller here"),
        ["ed.v.size"]  = ("גודל", "Size"),
        ["ed.v.sizex"] = ("הקטנה יוצרת את התמונה מחדש. הצורה נשמרת, והרוחב והגובה נקבעים לפיה",
                          "Making it smaller makes the picture again. Its shape is kept, and the " +
                          "width and height follow it"),
        ["ed.v.asIs"]  = ("כמו שהוא", "As it is"),
        ["ed.v.small"] = ("התמונה כבר קטנה, ואין גודל קטן יותר להציע", "The picture is already small: there is no smaller size to offer"),
        ["ed.v.shape"] = ("יחס תצוגה", "Shape"),
        ["ed.v.shapex"] = ("משנה רק את הצורה שהנגן מציג, למשל לסרט שנראה מתוח או צפוף. התמונה עצמה לא משתנה ולא מאבדת איכות",
                          "Changes only the shape the player shows, for a film that looks stretched or " +
                          "squeezed. The picture itself doesn't change and loses nothing"),
        ["ed.v.inter"] = ("התמונה שזורה (interlaced): כשהיא נוצרת מחדש היא הופכת לרציפה, וכל חצי תמונה הופך לתמונה שלמה",
                          "The picture is interlaced: when it is made again it becomes progressive, " +
                          "each half picture a whole one"),
        ["ed.v.out"]   = ("בקובץ החדש", "In the new file"),
        ["ed.v.same"]  = ("מועתקת כמו שהיא", "Copied as it is"),
        ["ed.v.hdrKept"] = ("{0} נשמר", "{0} kept"),
        ["ed.v.q"]     = ("רמת הכיווץ", "Compression level"),
        ["ed.v.qx"]    = ("לסרט הזה בלבד. ככל שהאחוז יורד הקובץ קטן יותר והאיכות יורדת. ב-100% האיכות נשמרת כמו המקור",
                          "For this film only. The lower the percentage, the smaller the file and the " +
                          "lower the quality. At 100% the quality stays as the original's"),
        ["ed.v.qSet"]  = ("לפי ההגדרות · {0}%", "As in the settings · {0}%"),
        ["ed.v.pv"]    = ("תצוגה מקדימה", "Preview"),
        ["ed.v.pvx"]   = ("רגע מהסרט עצמו כמו שהוא ייצא: בגודל ובצורה שנבחרו, וחלק ממנו מוגדל - המקור לעומת אחרי הכיווץ",
                          "A moment of the film itself as it will come out: at the size and shape " +
                          "chosen, and a part of it enlarged - the original against the compressed one"),
        ["ed.v.pvx0"]  = ("רגע מהסרט עצמו, בצורה שנבחרה", "A moment of the film itself, in the shape chosen"),
        ["ed.v.pvGo"]  = ("הכנת תצוגה מקדימה", "Make a preview"),
        ["ed.v.pvGox"] = ("לוקח כמה שניות: הכלי קורא רגע מהסרט ומכווץ אותו כמו בהמרה",
                          "Takes a few seconds: the tool reads a moment of the film and compresses " +
                          "it as the conversion does"),
        ["ed.v.pvGox0"] = ("לוקח כמה שניות: הכלי קורא רגע מהסרט", "Takes a few seconds: the tool reads a moment of the film"),
        ["ed.v.pvBusy"] = ("מכין את התצוגה המקדימה...", "Making the preview..."),
        ["ed.v.pvErr"] = ("לא הצלחתי להכין תצוגה מקדימה מהסרט הזה", "Couldn't make a preview of this film"),
        ["ed.v.pvAgain"] = ("ניסיון נוסף", "Try again"),
        ["ed.v.pvNext"] = ("רגע אחר", "Another moment"),
        ["ed.v.pvAt"] = ("רגע {0}", "At {0}"),
        ["ed.v.pvOrig"] = ("המקור", "The original"),
        ["ed.v.pvMade"] = ("אחרי הכיווץ · {0}%", "Compressed · {0}%"),
        ["ed.v.pvZoom"] = ("אותו חלק מהתמונה, מוגדל פי 2", "The same part of the picture, enlarged twice"),
        ["ed.v.pvShape"] = ("בצורה {0}, בגודל {1}", "Shape {0}, size {1}"),
        ["ed.a.t"]   = ("פסי הקול בקובץ", "The sound tracks in the file"),
        ["ed.a.x"]   = ("מסמנים את פסי הקול שיישארו בקובץ החדש ומסדרים אותם בגרירה או בחצים. לכל פס אפשר לשנות שפה ושם, לבחור ברירת מחדל ולהמיר אותו לסוג שמע אחר",
                        "Tick the sound tracks that stay in the new file and put them in order by dragging or " +
                        "with the arrows. For each one you can change its language and name, choose the default " +
                        "and convert it to another kind of sound"),
        ["ed.a.lang"]  = ("שפה", "Language"),
        ["ed.a.name"]  = ("השם בנגן", "Name in the player"),
        ["ed.a.conv"]  = ("המרה", "Convert"),
        ["ed.a.asIs"]  = ("כמו שהוא", "As it is"),
        ["ed.a.ch"]    = ("ערוצים", "Channels"),
        ["ed.a.to"]    = ("בקובץ החדש: {0}", "In the new file: {0}"),
        ["ed.a.71"]    = ("7.1 יורד ל-5.1 בהמרה", "7.1 goes down to 5.1 when converted"),
        ["ed.a.removed"] = ("לא ייכתב לקובץ החדש", "Not written into the new file"),
        ["ed.s.t"]   = ("הכתוביות בקובץ", "The subtitles in the file"),
        ["ed.s.x"]   = ("מסמנים את הכתוביות שיישארו בקובץ החדש ומסדרים אותן בגרירה או בחצים. לכל אחת אפשר לשנות שפה ושם, לבחור ברירת מחדל או מאולצות, ולהציג את הטקסט שלה",
                        "Tick the subtitles that stay in the new file and put them in order by dragging or with the " +
                        "arrows. For each one you can change its language and name, make it the default or forced, " +
                        "and show its text"),
        ["ed.s.text"]  = ("טקסט", "Text"),
        ["ed.s.pic"]   = ("תמונה", "Picture"),
        ["ed.s.linesL"] = ("שורות", "Lines"),
        ["ed.s.size"]  = ("גודל", "Size"),
        ["ed.s.from"]  = ("מקור", "Source"),
        ["ed.s.inFile"] = ("בתוך הסרט", "Inside the film"),
        ["ed.s.added"] = ("קובץ שנוסף", "Added file"),
        ["ed.s.show"]  = ("הצגת הטקסט", "Show the text"),
        ["ed.s.hide"]  = ("הסתרת הטקסט", "Hide the text"),
        ["ed.s.first"] = ("השורות הראשונות", "The first lines"),
        ["ed.s.reading"] = ("קורא את השורות הראשונות...", "Reading the first lines..."),
        ["ed.s.noLines"] = ("לא נמצאו שורות בתחילת הכתוביות", "No lines were found at the start of the subtitles"),
        ["ed.s.fail"]  = ("הכתוביות לא נקראו", "The subtitles could not be read"),
        ["ed.s.picNote"] = ("כתוביות תמונה: המילים מצוירות, ואין טקסט להצגה", "Picture subtitles: the words are drawn, so there is no text to show"),
        ["ed.s.mp4"]   = ("בקובץ MP4 אין מקום לכתוביות תמונה, ולכן הן לא ייכתבו", "An MP4 file has no room for picture subtitles, so they are not written"),
        ["ed.s.dropAdded"] = ("הקובץ לא ייכנס לסרט", "The file won't go into the film"),
        ["ed.h.v.t"]   = ("תצוגה: מה אפשר לשנות", "Picture: what you can change"),
        ["ed.h.v.1"]   = ("למעלה מופיע כל מה שידוע על התמונה היום: הקידוד, הרזולוציה, יחס התצוגה, קצב התמונות, עומק הצבע וה-HDR",
                          "At the top: everything known about the picture today: its coding, resolution, " +
                          "shape, frames a second, colour depth and HDR"),
        ["ed.h.v.2"]   = ("כמו שהיא: התמונה מועתקת בלי שינוי, בלי לאבד איכות ובלי זמן המרה",
                          "As it is: the picture is copied unchanged, with no quality lost and no conversion time"),
        ["ed.h.v.3"]   = ("יצירה מחדש ב-HEVC: כרטיס המסך מקודד אותה מחדש. שימושי לקובץ קטן יותר, ותמיד נעשה בתמונת VC-1 שהטלוויזיה לא מציגה",
                          "Made again in HEVC: the graphics card codes it again. Useful for a smaller file, " +
                          "and always done to a VC-1 picture the TV doesn't show"),
        ["ed.h.v.4"]   = ("גודל: הקטנה ל-1080p או ל-720p. הצורה נשמרת, והתמונה נוצרת מחדש",
                          "Size: made smaller to 1080p or 720p. Its shape is kept, and the picture is made again"),
        ["ed.h.v.5"]   = ("יחס תצוגה: משנה רק את הצורה שהנגן מציג, לסרט שנראה מתוח או צפוף. HDR ו-Dolby Vision נשמרים רק כשהתמונה מועתקת כמו שהיא",
                          "Shape: changes only the shape the player shows, for a film that looks stretched " +
                          "or squeezed. HDR and Dolby Vision are kept only when the picture is copied as it is"),
        ["ed.h.a.t"]   = ("שמע: מה אפשר לשנות", "Sound: what you can change"),
        ["ed.h.a.1"]   = ("כל פס קול שבקובץ מופיע כאן עם הקידוד, הערוצים, הדגימה וקצב הנתונים שלו. פס שהסימון שלו הוסר לא ייכתב לקובץ החדש",
                          "Every sound track in the file is shown with its coding, channels, sampling and " +
                          "bit rate. A track you untick is not written into the new file"),
        ["ed.h.a.2"]   = ("המרה: Dolby Digital מתנגן בכל טלוויזיה, Dolby Digital Plus איכותי וחסכוני יותר, ו-AAC קטן ומתאים לסטריאו",
                          "Convert: Dolby Digital plays on every TV, Dolby Digital Plus is better for its " +
                          "size, and AAC is small and suits stereo"),
        ["ed.h.a.3"]   = ("ערוצים: 5.1 שומר על הסראונד, ו-2.0 הופך את הפס לסטריאו, למשל לרמקולים של הטלוויזיה",
                          "Channels: 5.1 keeps the surround, and 2.0 makes the track stereo, for the TV's " +
                          "own speakers"),
        ["ed.h.a.4"]   = ("פס DTS או TrueHD שלא מומר כאן: נוסף לידו פס Dolby Digital לפי ההגדרות, והמתג שבכרטיס שלו מאפשר לוותר עליו",
                          "A DTS or TrueHD track not converted here gets a Dolby Digital track beside it, " +
                          "as the settings say - the switch on its card lets you go without it"),
        ["ed.h.a.5"]   = ("ברירת מחדל: הפס שנשמע כשהסרט נפתח. הצופה יכול לעבור לפס אחר בכל רגע",
                          "Default: the track heard when the film opens. The viewer can switch to another " +
                          "track at any moment"),
        ["ed.h.a.6"]   = ("מאולץ: פס שהנגן אמור לבחור בעצמו, גם אם הצופה בחר שפה אחרת. לא כל טלוויזיה מתחשבת בו, ולכן ברוב הסרטים לא צריך אותו. כל סימון יכול להיות רק על פס אחד",
                          "Forced: a track the player should pick by itself, even when the viewer chose " +
                          "another language. Not every TV follows it, so most films don't need it. Each " +
                          "mark can be on one track only"),
        ["ed.h.a.7"]   = ("סדר: החצים שבכרטיס מזיזים את הפס למעלה או למטה, והקובץ החדש נכתב בסדר הזה. פס Dolby Digital שנוסף נכתב ראשון, כדי שהטלוויזיה תבחר בו",
                          "Order: the arrows on a card move the track up or down, and the new file is " +
                          "written in that order. A Dolby Digital track added is written first, so the " +
                          "TV picks it"),
        ["ed.h.a.8"]   = ("\"רק השפות שלי\" משאיר את הפס הראשון ואת השפות שבחרת",
                          "\"My languages only\" keeps the first track and the languages you chose"),
        ["ed.h.s.t"]   = ("כתוביות: מה אפשר לשנות", "Subtitles: what you can change"),
        ["ed.h.s.1"]   = ("כל הכתוביות שבקובץ מופיעות כאן עם השפה, הסוג, מספר השורות והגודל. כתוביות שהסימון שלהן הוסר לא ייכתבו",
                          "Every subtitle in the file is shown with its language, kind, number of lines " +
                          "and size. Subtitles you untick are not written"),
        ["ed.h.s.2"]   = ("שפה: קוד של שלוש אותיות, כמו heb או eng, או שם השפה. השם הוא מה שהנגן מציג ברשימת הכתוביות",
                          "Language: a three letter code such as heb or eng, or the language's name. The " +
                          "name is what the player shows in its list"),
        ["ed.h.s.3"]   = ("ברירת מחדל: הכתוביות שנדלקות כשהסרט נפתח, לכל הסרט. הצופה יכול לכבות אותן או לבחור אחרות",
                          "Default: the subtitles turned on when the film opens, for the whole film. " +
                          "The viewer can turn them off or pick others"),
        ["ed.h.s.4"]   = ("מאולצות: כתוביות רק לרגעים בודדים, כמו דיבור בשפה זרה או שלט כתוב, והן מוצגות גם כשהכתוביות כבויות. למשל בסרט בעברית שיש בו סצנה ברוסית, רק המשפטים ברוסית מתורגמים. כל סימון יכול להיות רק על כתובית אחת",
                          "Forced: subtitles for a few moments only, such as speech in a foreign language " +
                          "or a written sign, and they show even with subtitles off. For instance, in " +
                          "an English film with a scene in Russian, only the Russian lines are translated. " +
                          "Each mark can be on one subtitle only"),
        ["ed.h.s.5"]   = ("טקסט ותמונה: את כתוביות הטקסט, כמו SRT ו-ASS, אפשר לקרוא כאן ב\"הצגת הטקסט\". בכתוביות תמונה, כמו PGS, המילים מצוירות",
                          "Text and picture: text subtitles such as SRT and ASS can be read here with " +
                          "\"Show the text\". In picture subtitles such as PGS the words are drawn"),
        ["ed.h.s.6"]   = ("הוספת קובץ: קובץ SRT, ASS, VTT או SUP נכנס לקובץ החדש. השפה נלקחת משם הקובץ, כמו Film.he.srt",
                          "Add a file: an SRT, ASS, VTT or SUP file goes into the new file. Its language is taken from its name, such as Film.he.srt"),
        ["ed.h.s.7"]   = ("סדר: החצים שבכרטיס מזיזים את הכתוביות למעלה או למטה, והקובץ החדש נכתב בסדר הזה. כך הן מופיעות ברשימת הכתוביות בנגן",
                          "Order: the arrows on a card move the subtitles up or down, and the new file " +
                          "is written in that order - as they appear in the player's list of subtitles"),
        ["ed.h.f.t"]   = ("פורמט: מה ההבדל", "Format: what the difference is"),
        ["ed.h.f.1"]   = ("MKV שומר כל מה שיש בסרט: כל פסי הקול, כל סוגי הכתוביות, פרקים וגופנים מצורפים. זו הבחירה הבטוחה לטלוויזיה",
                          "MKV keeps all a film holds: every sound track, every kind of subtitle, chapters " +
                          "and attached fonts. It is the safe choice for the TV"),
        ["ed.h.f.2"]   = ("MP4 ו-MOV נפתחים כמעט בכל מכשיר, גם בטלפון ובמחשב. כתוביות טקסט נשמרות בהם, אבל כתוביות תמונה של Blu-ray וגופנים מצורפים לא נשמרים",
                          "MP4 and MOV open on almost any device, phones and computers too. Text subtitles " +
                          "are kept in them, but a Blu-ray's picture subtitles and attached fonts are not"),
        ["ed.h.f.3"]   = ("AVI הוא סוג ישן, בלי כתוביות ובלי פרקים. WebM פתוח ובחינם, והתמונה נוצרת בו מחדש ב-AV1. GIF שומר רק קטע קצר בלי קול, ליד הסרט",
                          "AVI is an old kind, with no subtitles and no chapters. WebM is open and free, " +
                          "and the picture is made again in AV1 for it. GIF keeps only a short piece with " +
                          "no sound, beside the film"),
        ["ed.h.f.4"]   = ("קידוד התמונה: \"כמו המקור\" מעתיק אותה בלי לאבד איכות. H.265, H.264 ו-AV1 יוצרים אותה מחדש: H.264 לכל מכשיר, AV1 לקובץ הקטן ביותר",
                          "The picture's coding: \"As the original\" copies it with no loss. H.265, H.264 " +
                          "and AV1 make it again: H.264 for any device, AV1 for the smallest file"),
        ["ed.h.f.5"]   = ("MKV ו-MP4 אפשר לבחור גם בשורה של הסרט ברשימה, ו\"פורמט לכולם\" בחלון הראשי קובע את הסוג לכל הסרטים",
                          "MKV and MP4 can be chosen in the film's row in the list too, and \"Format for all\" " +
                          "in the main window sets the kind for every film"),
        ["ed.h.c.t"]   = ("פרקים: מה אפשר לשנות", "Chapters: what you can change"),
        ["ed.h.c.1"]   = ("כל פרק הוא נקודה בסרט שהנגן קופץ אליה. כאן מופיעים הפרקים שבקובץ, לפי הסדר, עם הזמן שבו כל אחד מתחיל והאורך שלו",
                          "Each chapter is a point in the film the player jumps to. The file's chapters " +
                          "are listed in order, with when each starts and how long it is"),
        ["ed.h.c.2"]   = ("השם של כל פרק נכתב בתיבה שלו. זמן ההתחלה נכתב בשעות, דקות ושניות, כמו 1:05:30, והרשימה מסתדרת לפי הזמנים",
                          "Each chapter's name is typed in its box. Its start is typed in hours, minutes " +
                          "and seconds, such as 1:05:30, and the list keeps itself in time order"),
        ["ed.h.c.3"]   = ("\"הוספת פרק\" מוסיפה פרק באמצע החלק הארוך ביותר. \"פרק כל\" מחליף את כל הפרקים בפרקים קבועים, כל 5, 10 או 15 דקות",
                          "\"Add a chapter\" adds one in the middle of the longest part. \"A chapter every\" " +
                          "replaces all of them with chapters every 5, 10 or 15 minutes"),
        ["ed.h.c.4"]   = ("\"מספור השמות\" נותן לכל פרק את המספר שלו כשם. \"הצגת תמונות\" מראה את התמונה שבתחילת כל פרק",
                          "\"Number the names\" names each chapter by its number. \"Show pictures\" shows the " +
                          "picture at each chapter's start"),
        ["ed.h.c.5"]   = ("בהופעה, \"שמות מ-MusicBrainz\" מחפש אותה במאגר הפתוח MusicBrainz ונותן לכל פרק את השם של השיר שלו, לפי מספר השירים והאורך של כל אחד. הזמנים לא משתנים",
                          "For a concert, \"Names from MusicBrainz\" finds it in the open MusicBrainz " +
                          "database and names each chapter after its song, by the number of songs and " +
                          "how long each one is. The times stay as they are"),
        ["ed.h.c.6"]   = ("פרק שנמחק, או שינוי של כל הפרקים, חוזר בכפתור \"החזרה\" שמופיע מיד אחריו. שום דבר לא משתנה בקובץ עד ההמרה",
                          "A deleted chapter, or a change of all of them, comes back with the \"Undo\" " +
                          "button shown right after it. Nothing changes in the file until it is converted"),
        ["note.pgs"] = ("כתוביות התמונה לא נשמרו: קובץ {0} לא מחזיק אותן",
                        "The picture subtitles were not kept: a {0} file can't hold them"),
        ["note.subs0"] = ("הכתוביות לא נשמרו: קובץ {0} לא מחזיק כתוביות", "The subtitles were not kept: a {0} file holds none"),
        ["note.audio"] = ("פס קול נוצר מחדש ב-{0}, כי סוג הקובץ החדש לא מחזיק את המקורי",
                        "A sound track was made again in {0}: the new kind of file can't hold the original"),
        ["note.gif"] = ("נשמר קטע של {0} שניות כ-GIF, ליד הסרט. הסרט עצמו לא השתנה",
                        "A {0} second piece was saved as a GIF, beside the film. The film itself is unchanged"),
        ["q.add"]    = ("הוספה לתור", "Add to the queue"),
        ["q.title"]  = ("התור", "The queue"),
        ["q.empty"]  = ("מסמנים סרטים ברשימה ולוחצים על הוספה לתור. אפשר להוסיף, להסיר ולסדר את התור גם בזמן שהוא רץ",
                        "Tick films in the list and press Add to the queue. You can add, " +
                        "remove and reorder the queue while it runs too"),
        ["q.head"]   = ("{0} ממתינים, {1} בעבודה, {2} הושלמו", "{0} waiting, {1} working, {2} done"),
        ["q.headFail"] = (", {0} נכשלו", ", {0} failed"),
        ["q.left"]   = ("עוד בערך {0} לכל התור", "About {0} left for the whole queue"),
        ["q.hours"]  = ("{0} שעות", "{0} hours"),
        ["q.mins"]   = ("{0} דקות", "{0} minutes"),
        ["q.under2"] = ("פחות מ-2 דקות", "under 2 minutes"),
        ["q.par"]    = ("במקביל", "In parallel"),
        ["q.par1"]   = ("אחד", "One"),
        ["q.par2"]   = ("שניים", "Two"),
        ["q.parAuto"] = ("אוטומטי", "Auto"),
        ["q.end"]    = ("בסיום", "When done"),
        ["q.endNone"] = ("דלוק", "Stay on"),
        ["q.endOpen"] = ("פתיחת תיקייה", "Open folder"),
        ["q.endSleep"] = ("שינה", "Sleep"),
        ["q.endOff"] = ("כיבוי", "Shut down"),
        ["q.live"]   = ("תמונה חיה", "Live picture"),
        ["q.start"]  = ("התחלת התור", "Start the queue"),
        ["q.after"]  = ("עצירה אחרי מה שרץ", "Stop after the ones running"),
        ["q.now"]    = ("עצירה עכשיו", "Stop now"),
        ["q.pause"]  = ("השהיה", "Pause"),
        ["q.resume"] = ("המשך", "Resume"),
        ["q.paused"] = ("מושהה מ-{0}. הסרטים שבעבודה ממשיכים מאותה נקודה", "Paused since {0}. The films at work go on from the same point"),
        ["q.pausedTag"] = ("מושהה", "Paused"),
        ["st.paused"] = ("מושהה ב-{0}%", "Paused at {0}%"),
        ["q.awake"]  = ("המחשב נשאר ער עד שהתור מסתיים", "The computer stays awake until the queue is done"),
        ["q.stopping"] = ("נעצר אחרי הסרטים שבעבודה", "Stopping after the films being worked on"),
        ["q.st.wait"] = ("ממתין בתור, בערך {0}", "Waiting in the queue, about {0}"),
        ["q.st.queued"] = ("בתור", "In the queue"),
        ["q.st.cancel"] = ("בוטל", "Cancelled"),
        ["q.up"]     = ("למעלה בתור", "Up the queue"),
        ["q.down"]   = ("למטה בתור", "Down the queue"),
        ["q.remove"] = ("הסרה מהתור", "Remove from the queue"),
        ["q.cancel"] = ("ביטול הסרט הזה", "Cancel this film"),
        ["q.sum"]    = ("התור הסתיים ב-{0}: הושלמו {1}, נכשלו {2}, בוטלו {3}", "The queue finished at {0}: {1} done, {2} failed, {3} cancelled"),
        ["q.sumStop"] = ("התור נעצר ב-{0}: הושלמו {1}, נכשלו {2}, בוטלו {3}", "The queue stopped at {0}: {1} done, {2} failed, {3} cancelled"),
        ["q.log"]    = ("פתיחת הדוח", "Open the report"),
        ["q.clear"]  = ("ניקוי מה שהסתיים", "Clear the finished ones"),
        ["q.countSleep"] = ("המחשב יעבור לשינה בעוד {0} שניות", "The computer goes to sleep in {0} seconds"),
        ["q.countOff"] = ("המחשב ייכבה בעוד {0} שניות", "The computer shuts down in {0} seconds"),
        ["q.countNo"] = ("ביטול", "Cancel"),
        ["q.kept"]   = ("המחשב נשאר דלוק", "The computer stays on"),
        ["q.report"] = ("דוח התור", "The queue's report"),
        ["note.orig"] = ("פס הקול המקורי לא נשמר בקובץ החדש", "The original sound track was not kept in the new file"),
        ["v.checking"] = ("בודק את התיקייה...", "Checking the folder..."),
        ["v.folder.empty"] = ("לא נבחרה תיקייה", "No folder chosen"),
        ["v.folder.bad"] = ("הנתיב לא תקין", "The path is not valid"),
        ["v.folder.missing"] = ("התיקייה לא נמצאה", "The folder was not found"),
        ["v.folder.denied"] = ("אין הרשאה לקרוא את התיקייה", "No permission to read the folder"),
        ["v.folder.slow"] = ("התיקייה ברשת לא עונה", "The network folder doesn't answer"),
        ["v.out.empty"] = ("לא נבחרה תיקייה לקבצים החדשים", "No folder chosen for the new files"),
        ["v.out.same"] = ("זו התיקייה של הסרטים עצמם", "This is the films' own folder"),
        ["v.out.root"] = ("הכונן לא נמצא", "The drive was not found"),
        ["v.out.inside"] = ("התיקייה נמצאת בתוך התיקייה של הסרטים", "This folder is inside the films' folder"),
        ["v.user.empty"] = ("חסר שם משתמש", "The user name is missing"),
        ["v.audio.none"] = ("לא נשאר אף פס קול", "No sound track is left"),
        ["v.fix"]    = ("לא נשמר: יש שדה לא תקין", "Not saved: a field is not valid"),
        ["v.lang.bad"] = ("קוד שפה לא תקין", "Not a valid language code"),
        ["v.time.bad"] = ("הזמן לא תקין", "Not a valid time"),
        ["v.time.end"] = ("הזמן אחרי סוף הסרט", "The time is after the film's end"),
        ["v.time.dup"] = ("פרק אחר כבר מתחיל בזמן הזה", "Another chapter starts at this time"),
        ["v.subs.dup"] = ("כבר ברשימה: {0}", "In the list already: {0}"),
        ["v.subs.empty"] = ("הקובץ ריק: {0}", "The file is empty: {0}"),
        ["v.disc.none"] = ("לא נבחר אף כותר", "No title is chosen"),
        ["cn.xr"]    = ("המחשב הזה לא יכול לקרוא מהשיתוף. מתחברים עם שם המשתמש והסיסמה של ה-NAS, והסריקה ממשיכה. הסיסמה לא נשמרת בכלי",
                        "This computer can't read from the share. Connect with the NAS user name and " +
                        "password, and the scan goes on. The tool doesn't keep the password"),
        ["cn.going"] = ("מתחבר...", "Connecting..."),
        ["t.close"]  = ("סגירה", "Close"),
        ["t.undo"]   = ("החזרה", "Undo"),
        ["t.film.removed"] = ("הוסר מהרשימה. הקובץ לא נמחק", "Taken out of the list. The file is not deleted"),
        ["t.scan.busy"] = ("סריקה כבר רצה", "A scan is running already"),
        ["t.scan.done"] = ("הסריקה הסתיימה", "The scan finished"),
        ["t.scan.stop"] = ("הסריקה נעצרה", "The scan stopped"),
        ["t.scan.part"] = ("נסרקו {0} מתוך {1}", "{0} of {1} scanned"),
        ["t.scan.fail"] = ("הסריקה נכשלה", "The scan failed"),
        ["t.scan.empty"] = ("לא נמצאו סרטים", "No films found"),
        ["t.scan.emptyx"] = ("אין בתיקייה קובצי וידאו", "The folder holds no video files"),
        ["t.drop.none"] = ("אין כאן סרטים", "No films here"),
        ["t.drop.nonex"] = ("הקבצים שנגררו אינם קובצי וידאו", "The files dropped are not video files"),
        ["t.cn.ok"]  = ("התחברת לשיתוף", "Connected to the share"),
        ["t.langs.saved"] = ("השפות נשמרו", "Languages saved"),
        ["t.lang.removed"] = ("{0} הוסרה מהשפות שלי", "{0} removed from my languages"),
        ["t.tracks.saved"] = ("הבחירות לסרט נשמרו", "The film's choices were saved"),
        ["t.tracks.when"] = ("הם ייכתבו לקובץ בהמרה", "They are written into the file when it is converted"),
        ["t.disc.saved"] = ("הבחירה מהדיסק נשמרה", "The disc's choice saved"),
        ["t.disc.one"] = ("נבחר כותר אחד", "One title chosen"),
        ["t.disc.n"] = ("נבחרו {0} כותרים", "{0} titles chosen"),
        ["t.set.saved"] = ("ההגדרות נשמרו", "Settings saved"),
        ["t.set.fail"] = ("ההגדרות לא נשמרו", "The settings were not saved"),
        ["t.set.again"] = ("מה שהטלוויזיה מנגנת השתנה, ואיתו מה שצריך תיקון", "What the TV plays changed, and with it what needs fixing"),
        ["t.set.scan"] = ("סריקה מחדש", "Scan again"),
        ["t.q.added1"] = ("סרט אחד נוסף לתור", "One film added to the queue"),
        ["t.q.added"] = ("{0} סרטים נוספו לתור", "{0} films added to the queue"),
        ["t.q.work"] = ("בערך {0} של עבודה", "About {0} of work"),
        ["t.q.start"] = ("התור התחיל", "The queue started"),
        ["t.q.startx"] = ("{0} סרטים, בערך {1} לכל התור", "{0} films, about {1} for the whole queue"),
        ["t.q.after"] = ("התור ייעצר אחרי הסרטים שבעבודה", "The queue stops after the films at work"),
        ["t.q.pause"] = ("ההמרה הושהתה", "The conversion is paused"),
        ["t.q.pausex"] = ("שום דבר לא אבד: ב\"המשך\" הסרטים ממשיכים מאותה נקודה", "Nothing is lost: with \"Resume\" the films go on from the same point"),
        ["t.q.resume"] = ("ההמרה ממשיכה", "The conversion goes on"),
        ["q.ask.close"] = ("לעצור את ההמרה ולסגור?", "Stop the conversion and close?"),
        ["q.ask.closex"] = ("הסרטים שבעבודה יבוטלו, והמקוריים יישארו כמו שהם. התור לא נשמר לפעם הבאה", "The films at work will be cancelled, and the originals stay as they are. The queue is not kept for next time"),
        ["q.closeNow"] = ("עצירה וסגירה", "Stop and close"),
        ["t.q.now"]  = ("התור נעצר", "The queue stopped"),
        ["t.q.nowx"] = ("הסרטים שבעבודה בוטלו, והמקוריים נשארו כמו שהם", "The films at work were cancelled; the originals stay as they were"),
        ["t.q.done1"] = ("הסרט הושלם", "Film done"),
        ["t.q.fail1"] = ("ההמרה נכשלה", "The conversion failed"),
        ["t.q.cancel1"] = ("הסרט בוטל", "Film cancelled"),
        ["t.q.cancelx"] = ("הקובץ החלקי נמחק, והמקורי נשאר כמו שהוא", "The partial file was let go; the original stays as it was"),
        ["t.q.removed"] = ("הוסר מהתור", "Removed from the queue"),
        ["t.q.cleared"] = ("הסרטים שהסתיימו נוקו מהתור", "The finished films were cleared from the queue"),
        ["t.q.top"]  = ("הועברו לראש התור", "Moved to the top of the queue"),
        ["t.q.bottom"] = ("הועברו לסוף התור", "Moved to the end of the queue"),
        ["t.q.picked1"] = ("סרט אחד בוטל", "One film cancelled"),
        ["t.q.picked"] = ("{0} סרטים בוטלו", "{0} films cancelled"),
        ["t.q.all"]  = ("התור בוטל", "The queue was cancelled"),
        ["t.q.allx"] = ("בוטלו {0} סרטים", "{0} films cancelled"),
        ["t.q.end"]  = ("התור הסתיים", "The queue finished"),
        ["t.q.stopped"] = ("התור נעצר", "The queue stopped"),
        ["t.q.endx"] = ("הושלמו {0}, נכשלו {1}, בוטלו {2}", "{0} done, {1} failed, {2} cancelled"),
        ["t.end.sleep"] = ("המחשב יעבור לשינה בעוד דקה", "The computer goes to sleep in a minute"),
        ["t.end.off"] = ("המחשב ייכבה בעוד דקה", "The computer shuts down in a minute"),
        ["t.report.missing"] = ("הדוח לא נמצא", "The report was not found"),
        ["t.q.openFail"] = ("התיקייה לא נפתחה", "The folder didn't open"),
        ["t.report.fail"] = ("הדוח לא נפתח", "The report didn't open"),
        ["t.prefs.fail"] = ("הבחירות האחרונות לא נשמרו", "The last choices were not saved"),
        ["q.pos"]    = ("ממתין, מקום {0} בתור", "Waiting, number {0} in the queue"),
        ["q.t.run"]  = ("עברו {0} · נשארו בערך {1} · סיום ב-{2}", "{0} gone · about {1} left · ends {2}"),
        ["q.t.idle"] = ("בערך {0}", "About {0}"),
        ["q.t.wait"] = ("בערך {0} · יתחיל בערך ב-{1}", "About {0} · starts about {1}"),
        ["q.t.held"] = ("בערך {0} · לא יתחיל: התור נעצר אחרי מה שרץ", "About {0} · won't start: the queue stops after the ones running"),
        ["q.t.done"] = ("לקח {0} · הסתיים ב-{1}", "Took {0} · finished at {1}"),
        ["q.endAt"] = ("סיום בערך ב-{0}", "Ends about {0}"),
        ["q.ran"] = ("רץ כבר {0}", "Running for {0}"),
        ["q.ready"] = ("מוכן להתחלה", "Ready to start"),
        ["q.idle"] = ("אין סרטים ממתינים", "No films waiting"),
        ["q.total"] = ("בערך {0} לכל התור", "About {0} for the whole queue"),
        ["q.c.wait"] = ("ממתינים: {0}", "Waiting: {0}"),
        ["q.c.run"] = ("בעבודה: {0}", "At work: {0}"),
        ["q.c.done"] = ("הושלמו: {0}", "Done: {0}"),
        ["q.c.fail"] = ("נכשלו: {0}", "Failed: {0}"),
        ["q.c.stop"] = ("בוטלו: {0}", "Cancelled: {0}"),
        ["q.pick"] = ("בחירה לפעולה על כמה סרטים יחד", "Pick for an action on several films"),
        ["q.picked1"] = ("נבחר סרט אחד", "One film picked"),
        ["q.picked"] = ("נבחרו {0} סרטים", "{0} films picked"),
        ["q.top"]  = ("לראש התור", "To the top"),
        ["q.bottom"] = ("לסוף התור", "To the end"),
        ["q.cancelPicked"] = ("ביטול הנבחרים", "Cancel the picked"),
        ["q.unpick"] = ("ניקוי הבחירה", "Clear the picks"),
        ["q.cancelAll"] = ("ביטול הכול", "Cancel all"),
        ["q.ask.back"] = ("חזרה", "Back"),
        ["q.ask.fresh"] = ("להתחיל את הסרט מההתחלה?", "Start the film again from the beginning?"),
        ["q.ask.freshx"] = ("חלק מהסרט כבר נכתב לפני היציאה מהכלי. השינוי הזה משנה את מה שנכתב, ולכן הסרט ייכתב שוב מההתחלה. \"חזרה\" משאיר את הסרט כמו שהיה וממשיך מאותה נקודה",
                        "Part of the film was written before you left the tool. This change alters " +
                        "what was written, so the film is written again from the beginning. " +
                        "\"Back\" leaves the film as it was and goes on from the same point"),
        ["q.fresh"] = ("להתחיל מההתחלה", "Start from the beginning"),
        ["q.ask.run1"] = ("לבטל את הסרט שבעבודה?", "Cancel the film at work?"),
        ["q.ask.run"] = ("לבטל {0} סרטים שבעבודה?", "Cancel {0} films at work?"),
        ["q.ask.runx"] = ("העבודה שנעשתה עליהם עד עכשיו נמחקת, והמקוריים נשארים כמו שהם", "The work done on them so far is let go; the originals stay as they are"),
        ["q.ask.all"] = ("לבטל את כל התור?", "Cancel the whole queue?"),
        ["q.ask.allx"] = ("הסרטים שבעבודה נעצרים והקבצים החלקיים נמחקים. הסרטים שממתינים יוצאים מהתור וחוזרים לרשימה. המקוריים נשארים כמו שהם",
                        "The films at work stop and their partial files are let go. The waiting films " +
                        "leave the queue and go back to the list. The originals stay as they are"),

        ["set.btn"]  = ("הגדרות", "Settings"),
        ["set.t"]    = ("הגדרות ההמרה", "Conversion settings"),
        ["set.x"]    = ("מה הכלי יוצר, ומה הטלוויזיה מנגנת בעצמה. ההגדרות נשמרות לפעם הבאה, וחלות על כל סרט שמתחיל מעכשיו",
                        "What the tool makes, and what the TV plays by itself. The settings are " +
                        "kept for next time, and count for every film that starts from now on"),
        ["set.reset"] = ("אפס הגדרות", "Reset settings"),
        ["set.s.new"] = ("פס הקול החדש", "The new sound track"),
        ["set.s.newx"] = ("הכלי יוצר אותו מפס DTS או TrueHD שהטלוויזיה לא מנגנת, ומסמן אותו כברירת המחדל בנגן",
                        "The tool makes it from a DTS or TrueHD track the TV doesn't play, and makes " +
                        "it the player's default"),
        ["set.most"] = ("הכי תואם", "Most compatible"),
        ["set.ac3x"] = ("מתנגן בכל טלוויזיה, מקרן קול ומקלט, גם בחיבור אופטי. עד \u200E640 kb/s ועד 5.1 ערוצים",
                        "Plays on every TV, soundbar and receiver, over optical too. Up to 640 " +
                        "kb/s and 5.1 channels"),
        ["set.eac3x"] = ("איכות גבוהה יותר באותו גודל. הטלוויזיה מנגנת אותו ומעבירה אותו למקרן קול ב-HDMI eARC. בחיבור אופטי הוא לא עובר כמו שהוא. עד 5.1 ערוצים",
                        "Better quality at the same size. The TV plays it and passes it to a " +
                        "soundbar over HDMI eARC. Over optical it doesn't pass as it is. Up to " +
                        "5.1 channels"),
        ["set.rate"] = ("קצב", "Rate"),
        ["set.rate.ac3"] = ("\u200E640 kb/s הוא הקצב הגבוה ביותר של Dolby Digital, והמתאים לסרטים",
                        "640 kb/s is Dolby Digital's highest rate, and the one for films"),
        ["set.rate.eac3"] = ("\u200E1024 kb/s נותן איכות גבוהה בגודל סביר. \u200E1536 kb/s הוא הגבוה ביותר כאן",
                        "1024 kb/s gives high quality at a fair size. 1536 kb/s is the highest here"),
        ["set.ch71"]  = ("פס של 7.1 ערוצים נשמר בפס החדש כ-5.1: הכלי יוצר עד 5.1 ערוצים. כל הערוצים נשארים בפס המקורי",
                        "A 7.1 track becomes 5.1 in the new track: the tool makes up to 5.1 channels. " +
                        "Every channel stays in the original track"),
        ["set.s.orig"] = ("פס הקול המקורי", "The original sound track"),
        ["set.s.origx"] = ("פס ה-DTS או ה-TrueHD שממנו נוצר הפס החדש", "The DTS or TrueHD track the new one is made from"),
        ["set.keep"] = ("להשאיר אותו לידו", "Keep it beside"),
        ["set.keepx"] = ("שום דבר לא הולך לאיבוד: מקלט שמפענח DTS או TrueHD עדיין מקבל אותו, וה-Atmos שבו נשמר. הקובץ גדול יותר",
                        "Nothing is lost: a receiver that decodes DTS or TrueHD still gets it, and its " +
                        "Atmos is kept. The file is bigger"),
        ["set.drop"] = ("להסיר אותו מהקובץ החדש", "Leave it out of the new file"),
        ["set.dropx"] = ("קובץ קטן יותר, רק עם מה שהטלוויזיה מנגנת. הפס המקורי נשאר בקובץ המקורי: בתיקיית המקוריים, או במקומו כששומרים בתיקייה אחרת",
                        "A smaller file, with only what the TV plays. The original track stays in the " +
                        "original file: in the originals folder, or in its own place when saving to " +
                        "another folder"),
        ["set.s.tv"] = ("הטלוויזיה שלי", "My TV"),
        ["set.s.tvx"] = ("מה הטלוויזיה שלך מנגנת בעצמה, לפי המפרט שלה. מה שהיא מנגנת לא מתוקן",
                        "What your TV plays by itself, as its specs say. What it plays is not fixed"),
        ["set.tab.a"] = ("פס הקול", "Sound track"),
        ["set.tab.v"] = ("התמונה", "Picture"),
        ["set.tab.tv"] = ("הטלוויזיה שלי", "My TV"),
        ["set.tab.lang"] = ("שפה", "Language"),
        ["set.s.lang"] = ("שפת הכלי", "The tool's language"),
        ["set.s.langx"] = ("המילים, הכיוון והעזרה מתחלפים מיד לשפה שבוחרים",
                        "The words, the direction and the help change at once to the language picked"),
        ["set.lang.rtl"] = ("מימין לשמאל", "Right to left"),
        ["set.lang.ltr"] = ("משמאל לימין", "Left to right"),
        ["set.lang.note"] = ("הבחירה נשמרת לפעם הבאה. השפות של פסי הקול והכתוביות נבחרות בנפרד, ב\"השפות שלי\" במסך הראשי",
                        "The choice is kept for next time. The languages of the sound tracks and " +
                        "subtitles are chosen apart, in \"My languages\" on the main screen"),
        ["set.s.q"]    = ("רמת הכיווץ", "Compression level"),
        ["set.s.qx"]   = ("כמה לכווץ את התמונה כשהיא נוצרת מחדש. האחוז הוא כמה מהאיכות של המקור נשמר: ב-100% האיכות נשמרת כמו המקור, וכל צעד למטה מכווץ יותר - הקובץ קטן יותר והאיכות יורדת",
                        "How much to compress the picture when it is made again. The percentage is how much " +
                        "of the original's quality is kept: at 100% the quality stays as the original's, " +
                        "and every step down compresses more - a smaller file, a lower quality"),
        ["set.q.hi"]   = ("איכות כמו המקור", "Quality as the original"),
        ["set.q.lo"]   = ("קובץ קטן יותר", "A smaller file"),
        ["set.q.w100"] = ("כמו המקור: אי אפשר לראות הבדל", "As the original: no difference to see"),
        ["set.q.w90"]  = ("כמעט כמו המקור: הבדל שקשה מאוד לראות", "Almost as the original: a difference very hard to see"),
        ["set.q.w80"]  = ("קרוב מאוד למקור: הבדל קטן, רק במבט מקרוב", "Very close to the original: a small difference, seen only up close"),
        ["set.q.w70"]  = ("טוב: הגרעין והפרטים העדינים רכים מעט יותר", "Good: the grain and the fine details a little softer"),
        ["set.q.w60"]  = ("טוב לצפייה רגילה: הפרטים העדינים רכים יותר", "Good for everyday watching: the fine details softer"),
        ["set.q.w50"]  = ("חסכוני: במסך גדול רואים פרטים רכים ומעברי צבע פחות חלקים", "Economical: on a big screen the details look soft and the colour blends less smooth"),
        ["set.q.size"] = ("גודל הקובץ", "File size"),
        ["set.q.sizex"] = ("כ-{0}% מהקובץ ב-100%", "About {0}% of the file at 100%"),
        ["set.q.sizeFull"] = ("הגודל המלא, בלי כיווץ נוסף", "The full size, no extra compression"),
        ["set.q.score"] = ("איכות התמונה", "Picture quality"),
        ["set.q.scorex"] = ("ציון {0} מתוך 100 בהשוואה למקור", "A score of {0} out of 100 against the original"),
        ["set.q.when"] = ("הרמה חלה רק כשהתמונה נוצרת מחדש: סרט VC-1, או סרט שבחרת להקטין או ליצור מחדש בעורך שלו. תמונה שמועתקת כמו שהיא לא משתנה",
                        "The level counts only when the picture is made again: a VC-1 film, or a film " +
                        "you chose to make smaller or make again in its editor. A picture copied as it " +
                        "is doesn't change"),
        ["set.q.each"] = ("בעורך של כל סרט אפשר לבחור לו רמה משלו, ולראות תצוגה מקדימה מהסרט עצמו",
                        "In each film's editor you can choose its own level, and see a preview of the film itself"),
        ["set.q.art"]  = ("המחשה", "Illustration"),
        ["set.q.artx"] = ("להמחשה בלבד: ההבדל כאן מוגדל כדי שיהיה קל לראות אותו. בסרט עצמו הוא עדין יותר",
                        "An illustration only: the difference is enlarged here so it is easy to see. " +
                        "In the film itself it is subtler"),
        ["set.dtsx"] = ("יש טלוויזיות בלי רישיון DTS: בהן סרט שיש בו רק DTS מתנגן בלי קול. כשזה כבוי, הכלי מוסיף לידו פס קול שהטלוויזיה מנגנת",
                        "Some TVs have no DTS licence: on them a film with only DTS plays without " +
                        "sound. While this is off, the tool adds a track the TV plays beside it"),
        ["set.thdx"] = ("יש טלוויזיות שלא מנגנות אותו, וגם לא את ה-Atmos שבתוכו. כשזה כבוי, הכלי מוסיף לידו פס קול שהטלוויזיה מנגנת",
                        "Some TVs don't play it, nor the Atmos inside it. While this is off, the " +
                        "tool adds a track the TV plays beside it"),
        ["set.vc1"]  = ("תמונה ב-VC-1", "VC-1 picture"),
        ["set.vc1x"] = ("יש טלוויזיות שלא מציגות VC-1 משום סוג קובץ. כשזה כבוי, הכלי יוצר את התמונה מחדש ב-HEVC",
                        "Some TVs show VC-1 from no kind of file. While this is off, the tool makes " +
                        "the picture again in HEVC"),
        ["set.atmosx"] = ("בטלוויזיות רבות מתנגן רק בתוך Dolby Digital Plus, בגרסה שנקראת E-AC-3 JOC. פס כזה שכבר נמצא בסרט נשמר כמו שהוא, עם ה-Atmos. אי אפשר ליצור Atmos חדש מ-TrueHD בכלים חופשיים: הפס החדש הוא 5.1 רגיל, וה-Atmos נשאר בפס המקורי",
                        "On many TVs it plays only inside Dolby Digital Plus (E-AC-3 JOC). Such a track " +
                        "already in a film is kept as it is, Atmos and all. From TrueHD Atmos no new " +
                        "Atmos can be made with free tools: the new track is plain 5.1, and the Atmos " +
                        "stays in the original track"),
        ["set.atmosNo"] = ("מתנגן רק בתוך Dolby Digital Plus, ולכן כשהטלוויזיה לא מנגנת Dolby Digital Plus, היא גם לא מנגנת Atmos",
                        "It plays only inside Dolby Digital Plus, so while the TV doesn't play Dolby " +
                        "Digital Plus, it doesn't play Atmos either"),
        ["set.atmosOff"] = ("כ-5.1 רגיל", "As plain 5.1"),
        ["set.tv.ac3x"] = ("כמעט כל טלוויזיה מנגנת אותו. כשזה כבוי, הכלי מוסיף ליד פס כזה פס קול שהטלוויזיה מנגנת",
                        "Nearly every TV plays it. While this is off, the tool adds a track the TV plays beside such a track"),
        ["set.tv.eac3x"] = ("רוב הטלוויזיות החדשות מנגנות אותו. כשזה כבוי, הכלי מוסיף ליד פס כזה פס קול שהטלוויזיה מנגנת",
                        "Most newer TVs play it. While this is off, the tool adds a track the TV plays beside such a track"),
        ["set.tvNo"] = ("הטלוויזיה לא מנגנת", "Your TV doesn't play it"),
        ["set.madeOther"] = ("הטלוויזיה שלך לא מנגנת {0}, ולכן הפס החדש ייכתב ב-{1}",
                        "Your TV doesn't play {0}, so the new track is written in {1}"),
        ["set.auto.t"] = ("התאמה אוטומטית", "Automatic setup"),
        ["set.auto.x"] = ("הכלי מוצא את הטלוויזיה ברשת, לומד ממנה את הדגם שלה ומתאים את המתגים לפי מה שידוע על הדגם. אפשר גם לבחור אותה בעצמך",
                        "The tool finds your TV on the network, learns its model from it, and sets the " +
                        "switches by what is known of that model. You can also choose it yourself"),
        ["set.auto.now"] = ("מותאם ל: {0}", "Set for: {0}"),
        ["set.auto.edited"] = ("מותאם ל: {0}, עם שינויים שלך", "Set for: {0}, with your changes"),
        ["set.auto.go"] = ("חיפוש אוטומטי", "Find my TV"),
        ["set.auto.again"] = ("חיפוש שוב", "Search again"),
        ["set.auto.busy"] = ("מחפש...", "Searching..."),
        ["set.auto.busyx"] = ("מחפש טלוויזיות LG ברשת. זה לוקח כמה שניות", "Looking for LG TVs on the network. It takes a few seconds"),
        ["set.auto.none"] = ("לא נמצאה טלוויזיה ברשת", "No TV was found on the network"),
        ["set.auto.nonex"] = ("הטלוויזיה צריכה להיות דולקת ובאותה רשת של המחשב. יש טלוויזיות שלא עונות לחיפוש ברשת: אפשר לבחור אותה בעצמך למטה",
                        "The TV needs to be on, and on the same network as this computer. Some TVs " +
                        "don't answer a network search: you can choose yours yourself below"),
        ["set.auto.err"] = ("החיפוש ברשת לא עובד במחשב הזה", "The network search doesn't work on this computer"),
        ["set.auto.errx"] = ("אפשר לבחור את הטלוויזיה בעצמך למטה", "You can choose your TV yourself below"),
        ["set.auto.miss"] = ("לא רואה את הטלוויזיה שלך? יש טלוויזיות שלא עונות לחיפוש ברשת. אפשר לבחור אותה בעצמך למטה", "Don't see your TV? Some TVs don't answer a network search. You can choose it yourself below"),
        ["set.auto.many"] = ("נמצאו {0} טלוויזיות. בחר את שלך", "{0} TVs found. Choose yours"),
        ["set.auto.noYear"] = ("שנה לא ידועה", "Year unknown"),
        ["set.auto.done"] = ("ההגדרות הותאמו ל-{0}, דגם {1}", "Set for {0}, a {1} model"),
        ["set.auto.donex"] = ("לפי מה שידוע על דגמים של השנה הזאת. ליד כל מתג כתוב אם הוא לפי הדגם או לא ידוע, ואפשר לשנות כל מתג. ההגדרות נשמרות בלחיצה על \"שמירה\"",
                        "By what is known of that year's models. Each switch below says whether it is " +
                        "set by the model or not known, and any switch can be changed. The settings " +
                        "are kept when you save"),
        ["set.auto.unknown"] = ("הדגם {0} לא מוכר, ולכן ההגדרות לא שונו", "Model {0} isn't known, so nothing was changed"),
        ["set.auto.unknownx"] = ("אפשר לבחור בעצמך את סוג הטלוויזיה ואת השנה שלה", "You can choose its kind and year yourself"),
        ["set.man.t"]  = ("בחירה בעצמך", "Choose it yourself"),
        ["set.man.lg"] = ("LG אחרת", "Another LG"),
        ["set.man.other"] = ("טלוויזיה אחרת", "Another TV"),
        ["set.man.year"] = ("שנה", "Year"),
        ["set.man.model"] = ("שם הדגם", "Model"),
        ["set.man.set"]  = ("התאמה", "Set"),
        ["set.man.modelx"] = ("שם הדגם מופיע בהגדרות הטלוויזיה, במידע על הטלוויזיה, ועל מדבקה בגב שלה", "The model's name is in the TV's settings, under its information, and on a label on its back"),
        ["set.man.oledName"] = ("LG OLED משנת {0}", "an LG OLED from {0}"),
        ["set.man.lgName"] = ("טלוויזיית LG משנת {0}", "an LG TV from {0}"),
        ["set.man.otherName"] = ("טלוויזיה אחרת", "another TV"),
        ["set.man.done"]  = ("ההגדרות הותאמו ל: {0}", "Set for {0}"),
        ["set.man.otherSaid"] = ("לטלוויזיה אחרת אין התאמה מוכנה: כל מתג למטה לבחירתך", "Another TV has no ready setup: every switch below is yours to set"),
        ["set.f.model"] = ("לפי הדגם", "By the model"),
        ["set.f.unknown"] = ("לא ידוע - לבחירתך", "Not known - your call"),
        ["set.f.yours"] = ("שינוי שלך", "Your change"),
        ["set.ed"]   = ("בעורך של כל סרט, בכפתור \"תמונה, שמע וכתוביות\", אפשר גם להמיר פס קול מסוים ל-Dolby Digital, ל-Dolby Digital Plus או ל-AAC, לבחור לו ערוצים ולשנות את התמונה. ההגדרות כאן חלות על כל הסרטים",
                        "In each film's editor, its \"Picture, sound and subtitles\" button, you can " +
                        "also convert a particular sound track to Dolby Digital, Dolby Digital Plus " +
                        "or AAC, choose its channels and change the picture. The settings here count " +
                        "for every film"),

        // What a TV plays, and what it does not.
        ["set.plays"] = ("מנגנת", "Plays"),
        ["set.noplay"] = ("לא מנגנת", "Doesn't play"),

        // Help and About.
        ["help.btn"] = ("עזרה", "Help"),
        ["about.btn"] = ("אודות", "About"),
        ["about.t"]  = ("אודות ממיר פלאייר", "About SolleBex"),
        ["about.ver"] = ("גרסה {0}", "Version {0}"),
        ["about.what"] = ("מתקן סרטים שהטלוויזיה לא מנגנת טוב, וממיר דיסקים לקבצים", "Fixes films the TV can't play well, and turns discs into files"),
        ["about.credits"] = ("קרדיטים", "Credits"),
        ["about.credits.sub"] = ("FFmpeg, MusicBrainz וסימנים מסחריים", "FFmpeg, MusicBrainz and trademarks"),
        ["about.pro"] = ("ממיר פלאייר מכין ספריית סרטים לניגון חלק בטלוויזיה: הוא מוסיף פס קול Dolby Digital ליד DTS ו-TrueHD, יוצר מחדש את התמונה של סרטי VC-1 ב-HEVC, והופך דיסקים שאינם נעולים לקובצי MKV עם הפרקים, פסי הקול והכתוביות. המקור נשמר תמיד, והעבודה כולה נעשית במחשב שלך",
                        "SolleBex prepares a film library for smooth playback on the TV: it " +
                        "adds a Dolby Digital track beside DTS and TrueHD, makes the picture of VC-1 " +
                        "films again in HEVC, and turns unlocked discs into MKV files with their " +
                        "chapters, sound tracks and subtitles. The original is always kept, and all " +
                        "the work is done on your own computer"),
        ["about.ffmpeg"] = ("הכלי משתמש ב-FFmpeg, ברישיון LGPL v2.1 ומעלה. נוסח הרישיון נמצא ליד הכלי, בקובץ LICENSE-FFmpeg.txt שבתיקייה ffmpeg, והבנייה היא גרסת ה-LGPL של FFmpeg-Builds",
                        "The tool uses FFmpeg, licensed under the LGPL v2.1 or later. The licence's text " +
                        "is beside the tool, in LICENSE-FFmpeg.txt in the ffmpeg folder, and the build " +
                        "is the LGPL variant of FFmpeg-Builds"),
        ["about.mb"] = ("השמות של השירים בהופעות, לשמות הפרקים, מגיעים מ-MusicBrainz, מאגר מוזיקה פתוח שהמידע שלו ברישיון CC0",
                        "The songs' names for a concert's chapters come from MusicBrainz, an open music " +
                        "database whose data is CC0"),
        ["about.tm"] = ("Dolby, Dolby Digital, TrueHD ו-DTS הם סימנים מסחריים של בעליהם, והם נזכרים כאן רק כדי לומר מה הכלי עושה",
                        "Dolby, Dolby Digital, TrueHD and DTS are trademarks of their owners; they are " +
                        "named here only to say what the tool does"),

        ["help.t"]   = ("מדריך לממיר פלאייר", "SolleBex guide"),
        ["help.x"]   = ("איך מכינים סרטים כך שהטלוויזיה תנגן אותם בלי תקלות, ומה הכלי יודע לעשות",
                        "How to get films ready so the TV plays them without a hitch, and what the tool can do"),
        ["help.tab.guide"] = ("מדריך שימוש", "How to use it"),
        ["help.tab.caps"] = ("יכולות", "Features"),
        ["help.step"] = ("שלב {0}", "Step {0}"),
        ["help.g1.t"] = ("בוחרים תיקייה או קבצים", "Choose a folder or files"),
        ["help.g1.x"] = ("בוחרים את תיקיית הסרטים במחשב או בשיתוף ברשת (NAS), או סרט אחד או כמה יחד ב\"בחירת קבצים\". אפשר גם לגרור תיקייה או קבצים אל החלון. בתיקייה הכלי עובר גם על כל התיקיות שבתוכה, ומזהה דיסקים שהועתקו במלואם",
                        "Choose the films' folder on the computer or on a network share (NAS), or one " +
                        "film or several at once with \"Choose files\". You can also drag a folder or " +
                        "files onto the window. In a folder the tool goes through every folder inside " +
                        "it as well, and recognises discs copied whole"),
        ["help.g2.t"] = ("סורקים", "Scan"),
        ["help.g2.x"] = ("הכלי בודק כל סרט ומציג רק את אלה שהטלוויזיה לא מנגנת טוב, ולצד כל אחד מה ייעשה בו: פס קול שיתווסף, תמונה שתיווצר מחדש או דיסק שיהפוך לקובץ. כדי לערוך כתוביות גם בסרטים שלא צריכים תיקון, מסמנים \"להציג את כל הסרטים\"",
                        "The tool checks every film and lists only the ones the TV doesn't play well, " +
                        "each with what will be done to it: a sound track added, the picture made " +
                        "again or a disc turned into a file. To edit the subtitles of films that " +
                        "need no fix as well, tick \"Show every film\""),
        ["help.g3.t"] = ("בוחרים מה להמיר", "Choose what to convert"),
        ["help.g3.x"] = ("מסמנים את הסרטים ברשימה. בכפתור \"תמונה, שמע וכתוביות\" של סרט קובעים מה יישמר בו, ובדיסק, בכפתור \"בחירת תוכן\", בוחרים את הסרט הראשי, תוספות ופרקים. \"השפות שלי\" משאיר רק את השפות שבחרת",
                        "Tick the films in the list. A film's \"Picture, sound and " +
                        "subtitles\" button sets what is kept in it, and on a disc \"Choose what\" " +
                        "picks the main film, extras and chapters. \"My languages\" keeps only the " +
                        "languages you chose"),
        ["help.g4.t"] = ("בוחרים איפה ובאיזה פורמט לשמור", "Choose where and in what format to save"),
        ["help.g4.x"] = ("\"במקום המקורי\": הקובץ החדש נכנס למקומו, והמקורי עובר לתיקייה \u200E_originals שלידו, שפלאייר לא מציג. \"בתיקייה אחרת\": הקבצים החדשים נשמרים שם באותו מבנה תיקיות, והמקוריים נשארים כמו שהם. ב\"פורמט לכולם\" בוחרים אם הקבצים החדשים יהיו כמו המקור, MKV, MP4, MOV, AVI או WebM, ובכל סרט אפשר לבחור אחרת בשורה שלו. קובץ MP4 לא שומר כתוביות תמונה של Blu-ray",
                        "\"In the original's place\": the new file takes its place, and the original " +
                        "moves into the _originals folder beside it, which Miterex doesn't show. " +
                        "\"In another folder\": the new files are saved there in the same folders, " +
                        "and the originals stay as they are. \"Format for all\" sets whether the new " +
                        "files are as the original, MKV, MP4, MOV, AVI or WebM, and each film can " +
                        "have its own in its row. An MP4 file doesn't keep a Blu-ray's picture subtitles"),
        ["help.g5.t"] = ("ממירים עכשיו, או בלילה", "Convert now, or overnight"),
        ["help.g5.x"] = ("\"הוספה לתור\" מכניסה לתור את הסרטים שסימנת. מסדרים את הסדר, בוחרים כמה סרטים ירוצו במקביל ומה יקרה בסיום (דלוק, פתיחת תיקייה, שינה או כיבוי), ולוחצים \"התחלת התור\". אפשר להתחיל מיד, או להשאיר את התור לרוץ בלילה",
                        "\"Add to the queue\" puts the films you ticked in the queue. Set their order, " +
                        "how many run at the same time and what happens when all is done (stay on, " +
                        "open the folder, sleep or shut down), then press \"Start the queue\". Start " +
                        "it now, or leave the queue running overnight"),
        ["help.g6.t"] = ("מקבלים קובץ בדוק", "Get a checked file"),
        ["help.g6.x"] = ("כל קובץ חדש נבדק לפני שהוא נכנס למקומו, ואם הבדיקה נכשלת, לא נוגעים במקורי. בסוף התור מוצג סיכום, ויש דוח מלא של מה שהושלם, נכשל או בוטל",
                        "Every new file is checked before it takes its place; if the check fails, the " +
                        "original is not touched. When the queue ends you get a summary, and a full " +
                        "report of what was done, failed or cancelled"),

        ["help.tips"] = ("טוב לדעת", "Good to know"),
        ["help.tip1"] = ("אפשר להשהות בכל רגע ולהמשיך מאותה נקודה, או לעצור: הסרט שבעבודה נשאר כמו שהיה, והקובץ החלקי נמחק",
                        "You can pause at any moment and go on from the same point, or stop: the film " +
                        "at work stays as it was, and the partial file is let go"),
        ["help.tip2"] = ("כשהמחשב לא יכול לקרוא מהשיתוף ברשת או לכתוב אליו, הכלי מבקש את שם המשתמש והסיסמה של ה-NAS וממשיך מאותה נקודה. הסיסמה לא נשמרת",
                        "When the computer can't read from the network share or write to it, the tool " +
                        "asks for the NAS user name and password and goes on from the same point. The " +
                        "password is not kept"),
        ["help.tip3"] = ("בהגדרות, בשלוש לשוניות: פס הקול החדש, הקצב שלו ואם להשאיר לידו את המקורי; רמת הכיווץ של תמונה שנוצרת מחדש; ומה הטלוויזיה שלך מנגנת בעצמה. מה שהיא מנגנת לא מתוקן",
                        "Settings, in three tabs: the new sound track, its rate and whether to keep " +
                        "the original beside it; the compression level of a picture made again; and " +
                        "what your TV plays by itself. What it plays is not fixed"),
        ["help.tip4"] = ("בזמן שהתור רץ המחשב נשאר ער, ואפשר להוסיף, להסיר, לבטל ולסדר בו סרטים. לכל סרט ולכל התור מוצג זמן משוער לסיום",
                        "While the queue runs the computer stays awake, and you can add, remove, cancel " +
                        "and reorder its films. Each film and the whole queue show an estimated time " +
                        "to finish"),

        ["help.c1.t"] = ("פס קול שהטלוויזיה מנגנת", "A sound track the TV plays"),
        ["help.c1.x"] = ("מפס DTS או TrueHD נוצר פס קול חדש של 5.1 ערוצים, בפורמט Dolby\u00A0Digital או Dolby\u00A0Digital\u00A0Plus, והוא נקבע כברירת המחדל בנגן. הפס המקורי, עם ה-Atmos שבו, נשאר לידו או מוסר, לפי הבחירה",
                        "From a DTS or TrueHD track the tool makes a 5.1 channel track in Dolby " +
                        "Digital or Dolby Digital Plus, and makes it the player's default. The " +
                        "original track, Atmos and all, stays beside it or is left out, as you choose"),
        ["help.c2.t"] = ("תמונת VC-1 נוצרת מחדש", "VC-1 pictures made again"),
        ["help.c2.x"] = ("סרטים בקידוד VC-1, שטלוויזיות רבות לא מציגות, מקודדים מחדש ל-HEVC בעזרת כרטיס המסך של המחשב: NVIDIA, Intel או AMD. בלעדיו הכלי משתמש במקודד של Windows, או בתוכנה. תמונה בשורות שזורות הופכת בדרך לתמונה רציפה",
                        "Films coded in VC-1, which many TVs don't show, are coded again in HEVC on the " +
                        "graphics card (NVIDIA, Intel or AMD), with Windows' encoder, or in software " +
                        "when there is no other. An interlaced picture is made progressive on the way"),
        ["help.c3.t"] = ("דיסקים לקובץ MKV", "Discs into MKV files"),
        ["help.c3.x"] = ("Blu-ray או DVD שהועתקו במלואם הופכים לקובץ MKV. הסרט הראשי נבחר מעצמו, כל תוספת נשמרת כקובץ משלה בתיקייה Extras, הפרקים נשמרים, ואפשר להשאיר רק את השפות שלך. גם דיסק שבכונן של המחשב נקרא כך, בכפתור \"כונן דיסקים\", והקבצים ממנו נשמרים בתיקייה שבוחרים. דיסקים נעולים לא נפתחים",
                        "A Blu-ray or DVD copied whole becomes an MKV file. The main film is chosen " +
                        "by itself, every extra is saved as its own file in an Extras folder, the " +
                        "chapters are kept, and you can keep only your languages. A disc in the " +
                        "computer's drive is read the same way, with the \"Disc drive\" button, and " +
                        "its files are saved in a folder you choose. Locked discs are not opened"),
        ["help.c4.t"] = ("עורך התמונה, השמע והכתוביות", "Picture, sound and subtitle editor"),
        ["help.c4.x"] = ("לכל סרט ארבעה מסכים: בתצוגה משאירים את התמונה כמו שהיא או יוצרים אותה מחדש, מקטינים, משנים את יחס התצוגה ובוחרים רמת כיווץ, עם תצוגה מקדימה מהסרט עצמו. בשמע בוחרים פסי קול, ממירים לסוג שמע אחר ובוחרים ערוצים. בכתוביות משנים שפה ושם, קוראים את הטקסט, מסירים ומוסיפים קבצים. בפרקים מוסיפים, משנים ומסירים פרקים. השינויים נכתבים בהמרה",
                        "Four screens for each film: in Picture keep the picture as it is or make it " +
                        "again, smaller, in another shape and at a chosen compression level, with a " +
                        "preview of the film itself. In Sound choose the tracks, convert them to " +
                        "another kind of sound and set their channels. In Subtitles change a language " +
                        "and a name, read the text, remove and add files. In Chapters add, change and " +
                        "remove chapters. The changes are written when it is converted"),
        ["help.c5.t"] = ("תור ללילה", "An overnight queue"),
        ["help.c5.x"] = ("סרטים רבים ברצף, אחד או שניים במקביל, או חלוקה אוטומטית לפי סוג העבודה, עם זמן משוער לכל סרט ולכל התור. אפשר להשהות ולהמשיך, לעצור ולסדר את התור תוך כדי עבודה. בסיום המחשב יכול לעבור לשינה או להיכבות, אחרי ספירה של דקה שאפשר לבטל",
                        "Many films in a row, one or two at a time or split automatically by the kind " +
                        "of work, with an estimated time for each film and the whole queue. You can " +
                        "pause and resume, stop, and arrange the queue while it works. When all is " +
                        "done the computer can go to sleep or shut down, after a minute's countdown " +
                        "you can cancel"),
        ["help.c6.t"] = ("המקור תמיד נשמר", "The original is always kept"),
        ["help.c6.x"] = ("הכלי לא מוחק אף קובץ מקורי: הוא עובר לתיקיית המקוריים או נשאר במקומו. קובץ חדש נכנס רק אחרי שעבר בדיקה, ובכל עצירה או ביטול המקורי נשאר כמו שהיה",
                        "The tool deletes no original: it moves into the originals folder or stays in " +
                        "its place. A new file goes in only after it passes a check, and on any stop " +
                        "or cancel the original stays as it was"),
        ["help.c7.t"] = ("השפות שלי", "My languages"),
        ["help.c7.x"] = ("בוחרים פעם אחת את השפות שלך: בדיסקים נשמרים רק פסי הקול והכתוביות בשפות האלה, ובכל סרט אפשר להשאיר רק אותן בלחיצה אחת",
                        "Choose your languages once: on discs only the sound tracks and subtitles in " +
                        "them are kept, and in any film one press keeps only them"),
        ["help.c8.t"] = ("מותאם לטלוויזיה שלך", "Fitted to your TV"),
        ["help.c8.x"] = ("בהגדרות מסמנים מה הטלוויזיה מנגנת בעצמה, והכלי מתקן רק את מה שהיא לא מנגנת. ההגדרות נשמרות לפעם הבאה",
                        "In Settings you mark what your TV plays by itself, and the tool fixes only " +
                        "what it doesn't. The settings are kept for next time"),
        ["help.more"] = ("ועוד: גרירה של תיקיות וקבצים אל החלון, ממשק בעברית ובאנגלית, ומראה כהה או בהיר לפי ההגדרה של Windows",
                        "And more: drag folders and files onto the window, Hebrew and English, and a " +
                        "dark or light look that follows Windows"),

        ["tip.set"]   = ("הגדרות ההמרה\nסוג פס הקול החדש והקצב שלו, אם להשאיר לידו את הפס המקורי, ומה הטלוויזיה שלך מנגנת בעצמה",
                        "Conversion settings\nThe new sound track's kind and rate, whether to keep " +
                        "the original track beside it, and what your TV plays by itself"),
        ["tip.help"]  = ("עזרה\nמדריך שימוש שלב אחר שלב, וכל מה שהכלי יודע לעשות, עם איורים",
                        "Help\nA step by step guide, and everything the tool can do, illustrated"),
        ["tip.about"] = ("אודות\nהגרסה של הכלי, הקרדיטים ומי שעומד מאחוריו",
                        "About\nThe tool's version, its credits and who is behind it"),
        ["tip.about.web"] = ("האתר של ממיר פלאייר\nפותח בדפדפן את האתר של הכלי: הורדות, עזרה ומה חדש",
                        "SolleBex's site\nOpens the tool's site in your browser: downloads, " +
                        "help and what's new"),
        ["tip.about.cred"] = ("קרדיטים\nפותח וסוגר את הרשימה של מי שהכלי נעזר בו",
                        "Credits\nOpens and closes the list of what the tool is built with"),
        ["tip.about.site"] = ("converter.example\nפותח את האתר בדפדפן", "converter.example\nOpens the site in your browser"),
        ["tip.about.ffmpeg"] = ("ffmpeg.org\nפותח את האתר של FFmpeg בדפדפן", "ffmpeg.org\nOpens FFmpeg's site in your browser"),
        ["tip.about.builds"] = ("FFmpeg-Builds\nפותח בדפדפן את הדף של הבנייה שהכלי משתמש בה",
                        "FFmpeg-Builds\nOpens the page of the build the tool uses in your browser"),
        ["tip.folder"] = ("תיקיית הסרטים\nהנתיב של התיקייה במחשב או בשיתוף ברשת. אפשר להקליד או להדביק אותו, ו-Enter סורק אותה",
                        "The films' folder\nThe folder's path on this computer or on a network share. " +
                        "Type or paste it; Enter scans it"),
        ["tip.pick"] = ("בחירת תיקייה\nפותח את חלון התיקיות של Windows. התיקייה שנבחרת נסרקת מיד",
                        "Choose a folder\nOpens Windows' folder window. The folder you choose is scanned at once"),
        ["tip.pickFiles"] = ("בחירת קבצים\nבוחרים סרט אחד או כמה. כל אחד מוצג ברשימה, גם כשהוא לא צריך תיקון, כדי לערוך בו תמונה, שמע, כתוביות ופרקים",
                        "Choose files\nPick one film or several. Each one is listed, even when it needs " +
                        "no fix, so you can edit its picture, sound, subtitles and chapters"),
        ["tip.drive"] = ("כונן דיסקים\nקורא את הדיסק שבכונן: ב-Blu-ray וב-DVD בוחרים את הסרט, התוספות, הפרקים, פסי הקול והכתוביות, ובדיסק נתונים את הסרטים שעליו. דיסקים נעולים לא נקראים",
                        "Disc drive\nReads the disc in the drive: on a Blu-ray or DVD choose the film, " +
                        "extras, chapters, sound tracks and subtitles, and on a data disc its films. " +
                        "Locked discs are not read"),
        ["tip.scan"] = ("סריקה\nבודק כל סרט בתיקייה ובתיקיות שבתוכה, ומציג את אלה שהטלוויזיה לא מנגנת טוב, עם מה שייעשה בכל אחד",
                        "Scan\nChecks every film in the folder and the folders inside it, and lists " +
                        "the ones the TV doesn't play well, each with what will be done to it"),
        ["tip.saveHere"] = ("במקום המקורי\nהקובץ החדש נכנס למקום של המקורי, והמקורי עובר לתיקייה \u200E_originals שלידו. פלאייר לא מציג את התיקייה הזו",
                        "In the original's place\nThe new file takes the original's place, and the " +
                        "original moves into the _originals folder beside it. Miterex doesn't show " +
                        "that folder"),
        ["tip.saveThere"] = ("בתיקייה אחרת\nהקבצים החדשים נשמרים בתיקייה שבוחרים, באותו מבנה תיקיות כמו במקור, והמקוריים נשארים כמו שהם",
                        "In another folder\nThe new files are saved in a folder you choose, in the " +
                        "same folders as the originals, and the originals stay as they are"),
        ["tip.out"]  = ("התיקייה לקבצים החדשים\nהנתיב של התיקייה שבה יישמרו הקבצים החדשים. היא לא יכולה להיות תיקיית הסרטים או תיקייה בתוכה",
                        "The new files' folder\nThe path of the folder the new files are saved in. " +
                        "It can't be the films' folder or one inside it"),
        ["tip.outPick"] = ("בחירת תיקייה\nפותח את חלון התיקיות של Windows, כדי לבחור איפה יישמרו הקבצים החדשים",
                        "Choose a folder\nOpens Windows' folder window, to choose where the new " +
                        "files are saved"),
        ["tip.langs"] = ("בחירת השפות שלי\nפותח חלון שבו בוחרים את השפות שלך. בדיסקים נשמרים רק פסי הקול והכתוביות בשפות האלה, ובכל סרט הן נבחרות בלחיצה אחת",
                        "Choose my languages\nOpens a window to choose your languages. On discs only " +
                        "the sound tracks and subtitles in them are kept, and in any film one press " +
                        "picks them"),
        ["tip.langs.remove"] = ("להסיר את {0}\nהשפה יוצאת מהשפות שלי. כפתור ההחזרה שמופיע מיד מחזיר אותה",
                        "Remove {0}\nThe language leaves my languages. The Undo shown right after puts " +
                        "it back"),
        ["tip.showAll"] = ("להציג את כל הסרטים\nמציג ברשימה גם סרטים שלא צריכים תיקון, כדי לערוך בהם כתוביות, שמע ופרקים. התיקייה נסרקת שוב מיד",
                        "Show every film\nLists films that need no fix too, so you can edit their " +
                        "subtitles, sound and chapters. The folder is scanned again at once"),
        ["tip.film.remove"] = ("הסרה מהרשימה\nהסרט יוצא מהרשימה בלבד. הקובץ עצמו לא נמחק ולא משתנה. גם המקש Delete מוציא את הסרט המסומן",
                        "Remove from the list\nThe film leaves the list only. The file itself is not " +
                        "deleted or changed. The Delete key takes out the marked film too"),
        ["tip.film.pick"] = ("בחירה\nסרט מסומן נכנס לתור בלחיצה על \"הוספה לתור\"",
                        "Pick\nA ticked film goes into the queue with \"Add to the queue\""),
        ["tip.disc"] = ("בחירת תוכן\nבוחרים מה להמיר מהדיסק: הסרט הראשי, תוספות, והאם לשמור את הפרקים",
                        "Choose what\nChoose what to convert from the disc: the main film, extras, and " +
                        "whether to keep the chapters"),
        ["tip.edit"] = ("תמונה, שמע וכתוביות\nפותח את העורך של הסרט: מה יישמר בו מהתמונה, מפסי הקול, מהכתוביות ומהפרקים. השינויים נכתבים בהמרה",
                        "Picture, sound and subtitles\nOpens the film's editor: what is kept of its " +
                        "picture, sound tracks, subtitles and chapters. The changes are written when " +
                        "it is converted"),
        ["tip.all"] = ("בחירת הכול\nמסמן את כל הסרטים שברשימה",
                        "Select all\nTicks every film in the list"),
        ["tip.noneSel"] = ("ניקוי הבחירה\nמוריד את הסימון מכל הסרטים שברשימה",
                        "Clear the selection\nUnticks every film in the list"),
        ["tip.stop"] = ("עצירה\nעוצר את הסריקה. הסרטים שכבר נסרקו נשארים ברשימה",
                        "Stop\nStops the scan. The films scanned already stay in the list"),
        ["tip.qadd"] = ("הוספה לתור\nמכניס את הסרטים המסומנים לתור. הם מומרים כשהתור מתחיל, או בתורם אם הוא כבר רץ",
                        "Add to the queue\nPuts the ticked films into the queue. They are converted " +
                        "when the queue starts, or in their turn if it runs already"),
        ["tip.q.cancelAll"] = ("ביטול הכול\nהסרטים שבעבודה נעצרים, וכל הממתינים יוצאים מהתור וחוזרים לרשימה. המקוריים נשארים כמו שהם",
                        "Cancel all\nThe films at work stop, and every waiting film leaves the queue " +
                        "and goes back to the list. The originals stay as they are"),
        ["tip.q.par1"] = ("אחד\nסרט אחד בכל פעם, בזה אחר זה. הכי איטי, והמחשב וה-NAS הכי פחות עמוסים",
                        "One\nOne film at a time, one after another. The slowest, and the lightest " +
                        "load on the computer and the NAS"),
        ["tip.q.par2"] = ("שניים\nשני סרטים באותו זמן, מכל סוג. שני סרטים שהתמונה שלהם נוצרת מחדש, או שניים שרק מקבלים פס קול, לא מסתיימים מהר יותר: כרטיס המסך או ה-NAS הם הגבול",
                        "Two\nTwo films at the same time, of any kind. Two whose picture is made " +
                        "again, or two that only get a sound track, don't finish sooner: the " +
                        "graphics card or the NAS is the limit"),
        ["tip.q.parAuto"] = ("אוטומטי (מומלץ)\nהכלי מחלק לפי סוג העבודה: סרט אחד שהתמונה שלו נוצרת מחדש בכרטיס המסך, ולידו סרט אחד שרק מקבל פס קול או דיסק שהופך לקובץ. כך שניהם רצים יחד בלי להאט זה את זה",
                        "Auto (recommended)\nThe tool splits by the kind of work: one film whose " +
                        "picture is made again on the graphics card, and beside it one that only gets " +
                        "a sound track or a disc turned into a file. So both run together without " +
                        "slowing each other"),
        ["tip.q.endNone"] = ("דלוק\nבסוף התור המחשב נשאר דלוק, ומוצג סיכום של מה שהושלם, נכשל או בוטל",
                        "Stay on\nWhen the queue ends the computer stays on, with a summary of what " +
                        "was done, failed or cancelled"),
        ["tip.q.endOpen"] = ("פתיחת תיקייה\nבסוף התור נפתחת התיקייה של הקבצים החדשים, וכשיש סרט אחד הוא מסומן בה. המחשב נשאר דלוק",
                        "Open folder\nWhen the queue ends the new files' folder opens, a single film " +
                        "marked in it. The computer stays on"),
        ["tip.q.endSleep"] = ("שינה\nבסוף התור המחשב עובר לשינה, אחרי ספירה של דקה שאפשר לבטל. הוא מתעורר מהר, והחלונות הפתוחים נשארים",
                        "Sleep\nWhen the queue ends the computer goes to sleep, after a minute's " +
                        "countdown you can cancel. It wakes quickly, its open windows as they were"),
        ["tip.q.endOff"] = ("כיבוי\nבסוף התור המחשב נכבה, אחרי ספירה של דקה שאפשר לבטל. עבודה שלא נשמרה בתוכנות אחרות תאבד",
                        "Shut down\nWhen the queue ends the computer shuts down, after a minute's " +
                        "countdown you can cancel. Unsaved work in other programs is lost"),
        ["tip.q.unpick"] = ("ניקוי הבחירה\nמוריד את הסימון מהסרטים שנבחרו בתור",
                        "Clear the picks\nUnticks the films picked in the queue"),
        ["tip.q.top"] = ("לראש התור\nהסרטים שנבחרו יתחילו ראשונים, לפני כל הממתינים",
                        "To the top\nThe picked films start first, before every waiting one"),
        ["tip.q.bottom"] = ("לסוף התור\nהסרטים שנבחרו יתחילו אחרונים, אחרי כל הממתינים",
                        "To the end\nThe picked films start last, after every waiting one"),
        ["tip.q.cancelPicked"] = ("ביטול הנבחרים\nסרט ממתין יוצא מהתור, וסרט שבעבודה נעצר והקובץ החלקי שלו נמחק. המקוריים נשארים כמו שהם",
                        "Cancel the picked\nA waiting film leaves the queue, and a film at work stops " +
                        "and its partial file is let go. The originals stay as they are"),
        ["tip.q.countNo"] = ("ביטול\nהמחשב נשאר דלוק, ולא עובר לשינה ולא נכבה",
                        "Cancel\nThe computer stays on: no sleep, no shut down"),
        ["tip.q.log"] = ("פתיחת הדוח\nהדוח המלא של התור: מה הושלם, מה נכשל ולמה, ומה בוטל",
                        "Open the report\nThe queue's full report: what was done, what failed and " +
                        "why, and what was cancelled"),
        ["tip.q.clear"] = ("ניקוי מה שהסתיים\nמוריד מהתור את הסרטים שהסתיימו, נכשלו או בוטלו. הקבצים עצמם לא משתנים",
                        "Clear the finished ones\nTakes the films done, failed or cancelled off the " +
                        "queue. The files themselves don't change"),
        ["tip.q.start"] = ("התחלת התור\nמתחיל להמיר את הסרטים שבתור, לפי הסדר. המחשב נשאר ער עד שהתור מסתיים",
                        "Start the queue\nStarts converting the queue's films, in order. The computer " +
                        "stays awake until the queue is done"),
        ["tip.q.pause"] = ("השהיה\nעוצר את ההמרה לזמן מה בלי לאבד כלום. ב\"המשך\" הסרטים ממשיכים מאותה נקודה",
                        "Pause\nHolds the conversion without losing anything. With \"Resume\" the films " +
                        "go on from the same point"),
        ["tip.q.resume"] = ("המשך\nההמרה ממשיכה מהנקודה שבה הושהתה",
                        "Resume\nThe conversion goes on from where it was paused"),
        ["tip.q.after"] = ("עצירה אחרי מה שרץ\nהסרטים שבעבודה מסתיימים, והבאים בתור לא מתחילים",
                        "Stop after the ones running\nThe films at work finish, and the next ones don't start"),
        ["tip.q.now"] = ("עצירה עכשיו\nהסרטים שבעבודה נעצרים מיד והקבצים החלקיים נמחקים. המקוריים נשארים כמו שהם",
                        "Stop now\nThe films at work stop at once and their partial files are let go. The " +
                        "originals stay as they are"),
        ["tip.q.live"] = ("תמונה חיה\nליד כל סרט שבעבודה מוצגת בזמן אמת התמונה שאליה ההמרה הגיעה, עם הזמן בסרט. כבוי: בלי תמונות, ובלי קריאה נוספת מתיקיית הסרטים",
                        "Live picture\nBeside each film at work, the picture its conversion has reached " +
                        "is shown in real time, with the time in the film. Off: no pictures, and " +
                        "nothing more read from the films' folder"),
        ["tip.q.pick"] = ("בחירה\nמסמנים כמה סרטים בתור כדי להזיז אותם או לבטל אותם יחד",
                        "Pick\nTick several films in the queue to move or cancel them together"),
        ["tip.q.up"] = ("למעלה בתור\nהסרט יתחיל לפני זה שמעליו",
                        "Up the queue\nThe film starts before the one above it"),
        ["tip.q.down"] = ("למטה בתור\nהסרט יתחיל אחרי זה שמתחתיו",
                        "Down the queue\nThe film starts after the one below it"),
        ["tip.q.remove"] = ("הסרה מהתור\nהסרט יוצא מהתור וחוזר לרשימה. שום דבר לא נכתב",
                        "Remove from the queue\nThe film leaves the queue and goes back to the list. " +
                        "Nothing is written"),
        ["tip.q.cancel"] = ("ביטול הסרט הזה\nההמרה שלו נעצרת והקובץ החלקי נמחק. המקורי נשאר כמו שהוא",
                        "Cancel this film\nIts conversion stops and the partial file is let go. The " +
                        "original stays as it is"),

        ["tip.ed.fmt.disc"] = ("נשמר כ-MKV\nדיסק נשמר כקובץ MKV אחד: הוא שומר את כל פסי הקול, הכתוביות והפרקים שבחרת, והטלוויזיה מנגנת אותו",
                        "Saved as MKV\nA disc is saved as one MKV file: it keeps every sound track, " +
                        "subtitle and chapter you chose, and the TV plays it"),
        ["tip.ed.fmt.enc"] = ("נשמר כ-MKV\nהתמונה נבנית מחדש, ולכן הקובץ החדש הוא MKV: הוא שומר את כל פסי הקול, הכתוביות והפרקים, והטלוויזיה מנגנת אותו",
                        "Saved as MKV\nThe picture is made again, so the new file is an MKV: it keeps " +
                        "every sound track, subtitle and chapter, and the TV plays it"),
        ["tip.ed.fmt.same"] = ("נשמר כ-{0}\nהתמונה נשארת כמו שהיא, ולכן הקובץ החדש נשאר באותו סוג של הסרט, {0}",
                        "Saved as {0}\nThe picture is kept as it is, so the new file stays in the " +
                        "film's own format, {0}"),
        ["tip.ed.help"] = ("הסבר על המסך הזה\nפותח ומסתיר הסבר קצר על מה שאפשר לשנות במסך שפתוח עכשיו",
                        "About this screen\nShows or hides a short explanation of what can be changed " +
                        "on the open screen"),
        ["tip.ed.tab.v"] = ("תצוגה\nהתמונה של הסרט: להשאיר אותה כמו שהיא או ליצור אותה מחדש, להקטין אותה ולשנות את יחס התצוגה",
                        "Picture\nThe film's picture: keep it as it is or make it again, make it " +
                        "smaller and change its shape"),
        ["tip.ed.tab.a"] = ("שמע\nפסי הקול: אילו נשארים, השפה והשם של כל אחד, ברירת המחדל, והמרה לסוג שמע אחר",
                        "Sound\nThe sound tracks: which stay, each one's language and name, the " +
                        "default, and converting to another kind of sound"),
        ["tip.ed.tab.s"] = ("כתוביות\nאילו כתוביות נשארות, השפה והשם, ברירת מחדל או מאולצות, הטקסט שלהן, וקבצים שמוסיפים",
                        "Subtitles\nWhich subtitles stay, their language and name, default or forced, " +
                        "their text, and files you add"),
        ["tip.ed.tab.c"] = ("פרקים\nהנקודות בסרט שהנגן קופץ אליהן: השם וזמן ההתחלה של כל אחת, הוספה ומחיקה",
                        "Chapters\nThe points in the film the player jumps to: each one's name and " +
                        "start, adding and deleting"),
        ["tip.ed.mine"] = ("רק השפות שלי\nמשאיר את פס הקול הראשון, של הסרט, ואת פסי הקול והכתוביות בשפות שבחרת. השאר לא ייכתבו לקובץ החדש",
                        "My languages only\nKeeps the first sound track, the film's own, and the " +
                        "sound tracks and subtitles in the languages you chose. The rest are not " +
                        "written into the new file"),
        ["tip.ed.addSubs"] = ("הוספת קובץ כתוביות\nקובץ SRT, ASS, VTT או SUP ייכנס לסרט. השפה נלקחת משם הקובץ, כמו Film.he.srt",
                        "Add a subtitle file\nAn SRT, ASS, VTT or SUP file goes into the film. Its " +
                        "language is taken from its name, such as Film.he.srt"),
        ["tip.ed.save"] = ("שמירה\nשומר את הבחירות לסרט וסוגר את החלון. הן נכתבות לקובץ בזמן ההמרה",
                        "Save\nKeeps the film's choices and closes the window. They are written into " +
                        "the file when it is converted"),
        ["tip.cancel"] = ("ביטול\nסוגר את החלון בלי לשמור את השינויים", "Cancel\nCloses the window without keeping the changes"),
        ["tip.undo"] = ("החזרה\nמחזיר את מה שנמחק או שונה, בדיוק כמו שהיה", "Undo\nPuts back what was deleted or changed, exactly as it was"),
        ["tip.ed.aKeep"] = ("להשאיר את הפס\nפס מסומן נכתב לקובץ החדש. פס שהסימון שלו הוסר לא ייכתב",
                        "Keep the track\nA ticked track is written into the new file. An unticked one is not"),
        ["tip.ed.aDef"] = ("ברירת מחדל\nהפס שהנגן בוחר כשהסרט נפתח. רק פס אחד יכול להיות ברירת המחדל",
                        "Default\nThe track the player picks when the film opens. Only one track can be " +
                        "the default"),
        ["tip.ed.newSw"] = ("פס הקול החדש\nפעיל: נוצר פס שהטלוויזיה מנגנת, והוא נבחר כברירת המחדל. כבוי: לא נוצר פס כזה, והטלוויזיה לא תשמיע את הפס הזה",
                        "The new sound track\nOn: a track the TV plays is made and becomes the " +
                        "default. Off: none is made, and the TV won't play this track"),
        ["tip.ed.nFirst"] = ("ראשון בקובץ\nהפס החדש נכתב לפני כל פסי הקול",
                        "First in the file\nThe new track is written before all the sound tracks"),
        ["tip.ed.nAfter"] = ("אחרי {0}\nהפס המקורי נשאר במקומו, והפס החדש נכתב מיד אחריו",
                        "After {0}\nThe original track keeps its place, and the new track is written " +
                        "right after it"),
        ["tip.ed.nInstead"] = ("במקום {0}\nהפס החדש נכתב במקום שבו עמד הפס המקורי",
                        "In place of {0}\nThe new track is written where the original track stood"),
        ["tip.ed.cAsIs"] = ("כמו שהוא\nהפס מועתק בלי שינוי ובלי לאבד איכות",
                        "As it is\nThe track is copied unchanged, with no quality lost"),
        ["tip.ed.cAc3"] = ("Dolby Digital\nמתנגן בכל טלוויזיה, מקרן קול ומקלט, גם בחיבור אופטי. עד 5.1 ערוצים",
                        "Dolby Digital\nPlays on every TV, soundbar and receiver, over optical too. " +
                        "Up to 5.1 channels"),
        ["tip.ed.cEac3"] = ("Dolby Digital Plus\nאיכות טובה יותר באותו גודל. עובר למקרן קול ב-HDMI eARC, אבל לא בחיבור אופטי",
                        "Dolby Digital Plus\nBetter quality at the same size. Passes to a soundbar " +
                        "over HDMI eARC, but not over optical"),
        ["tip.ed.cAac"] = ("AAC\nקטן וחסכוני, ומתאים במיוחד לסטריאו",
                        "AAC\nSmall and light, best for stereo"),
        ["tip.ed.ch2"] = ("2.0\nסטריאו, שני ערוצים: למשל לרמקולים של הטלוויזיה",
                        "2.0\nStereo, two channels: for the TV's own speakers, say"),
        ["tip.ed.ch6"] = ("5.1\nסראונד, שישה ערוצים: לקולנוע ביתי או למקרן קול",
                        "5.1\nSurround, six channels: for a home cinema or a soundbar"),
        ["tip.ed.chN"] = ("{0}\nהערוצים של הפס, כמו במקור",
                        "{0}\nThe track's channels, as in the original"),
        ["tip.ed.sKeep"] = ("להשאיר את הכתוביות\nכתוביות מסומנות נכתבות לקובץ החדש. כתוביות שהסימון שלהן הוסר לא ייכתבו",
                        "Keep the subtitles\nTicked subtitles are written into the new file. Unticked " +
                        "ones are not"),
        ["tip.ed.sDef"] = ("ברירת מחדל\nהכתוביות שמוצגות כשהסרט נפתח",
                        "Default\nThe subtitles shown when the film opens"),
        ["tip.ed.aForced"] = ("מאולץ\nסימון לפס קול שהנגן בוחר בעצמו, למשל לקטעים בשפה אחרת. רק פס קול אחד יכול להיות מאולץ. סימון שוב מוריד אותו. לא כל טלוויזיה מתחשבת בו",
                        "Forced\nMarks a sound track the player picks by itself, for instance for parts " +
                        "in another language. Only one sound track can be forced. A click again takes " +
                        "the mark off. Not every TV follows it"),
        ["tip.ed.sForced"] = ("מאולצות\nכתוביות רק לקטעים שמדברים בהם בשפה אחרת. הנגן מציג אותן גם כשהכתוביות כבויות. רק כתובית אחת יכולה להיות מאולצת",
                        "Forced\nSubtitles only for the parts spoken in another language. The player " +
                        "shows them even with subtitles off. Only one subtitle track can be forced"),
        ["tip.ed.sShow"] = ("הצגת הטקסט\nמציג את השורות הראשונות של הכתוביות, כדי לראות שזו השפה והגרסה הנכונות",
                        "Show the text\nShows the subtitles' first lines, to see they are the right " +
                        "language and version"),
        ["tip.ed.sHide"] = ("הסתרת הטקסט\nמסתיר את השורות של הכתוביות", "Hide the text\nHides the subtitles' lines"),
        ["tip.ed.lang"] = ("שפה\nקוד של שלוש אותיות, כמו heb או eng, או שם השפה. לפיו הנגן מציג את הפס ובוחר אותו",
                        "Language\nA three letter code such as heb or eng, or the language's name. The " +
                        "player shows and picks the track by it"),
        ["tip.ed.name"] = ("השם בנגן\nהשם שמופיע ברשימת פסי הקול או הכתוביות בנגן",
                        "Name in the player\nThe name shown in the player's list of sound tracks or subtitles"),
        ["tip.ed.vAsIs"] = ("כמו שהוא\nהגודל של התמונה לא משתנה", "As it is\nThe picture's size doesn't change"),
        ["tip.ed.vH"] = ("{0}p\nהתמונה מוקטנת ל-{0}p ונוצרת מחדש ב-HEVC. הצורה נשמרת, והקובץ קטן יותר",
                        "{0}p\nThe picture is made smaller, to {0}p, and made again in HEVC. Its shape " +
                        "is kept, and the file is smaller"),
        ["tip.ed.x"] = ("סגירה\nסוגר את העורך בלי לשמור את השינויים, כמו ביטול", "Close\nCloses the editor without saving the changes, as Cancel does"),
        ["tip.ed.qSet"] = ("לפי ההגדרות\nהרמה שנבחרה בהגדרות ההמרה: {0}%", "As in the settings\nThe level chosen in the conversion settings: {0}%"),
        ["tip.ed.qN"] = ("{0}%\n{1}", "{0}%\n{1}"),
        ["tip.ed.pvGo"] = ("הכנת תצוגה מקדימה\nקורא רגע מהסרט ומראה איך הוא ייצא", "Make a preview\nReads a moment of the film and shows how it will come out"),
        ["tip.ed.pvNext"] = ("רגע אחר\nמראה רגע אחר מהסרט", "Another moment\nShows another moment of the film"),
        ["tip.ed.shape0"] = ("כמו שהוא\nהנגן מציג את התמונה בצורה שלה היום", "As it is\nThe player shows the picture in its shape today"),
        ["tip.ed.shapeN"] = ("{0}\nהנגן יציג את התמונה ביחס {0}. התמונה עצמה לא משתנה ולא מאבדת איכות",
                        "{0}\nThe player shows the picture as {0}. The picture itself doesn't change " +
                        "and loses nothing"),
        ["tip.ed.c.add"] = ("הוספת פרק\nמוסיף פרק באמצע החלק הארוך ביותר בסרט", "Add a chapter\nAdds a chapter in the middle of the film's longest part"),
        ["tip.ed.c.every"] = ("פרק כל {0} דקות\nמחליף את כל הפרקים בפרקים קבועים, כל {0} דקות מתחילת הסרט. כפתור ההחזרה מחזיר את הקודמים",
                        "A chapter every {0} min\nReplaces all the chapters with fixed ones, every " +
                        "{0} minutes from the start. The Undo brings the old ones back"),
        ["tip.ed.c.number"] = ("מספור השמות\nנותן לכל פרק את המספר שלו כשם", "Number the names\nNames each chapter by its number"),
        ["tip.ed.c.pics"] = ("הצגת תמונות\nמציג ליד כל פרק את התמונה שבתחילתו, כדי לראות איפה הוא מתחיל",
                        "Show pictures\nShows each chapter's opening picture beside it, to see where " +
                        "it starts"),
        ["tip.ed.c.noPics"] = ("הסתרת התמונות\nמסתיר את התמונות של הפרקים",
                        "Hide the pictures\nHides the chapters' pictures"),
        ["tip.ed.aUp"] = ("למעלה\nהפס יבוא בקובץ החדש לפני הפס שמעליו",
                        "Up\nThe track comes before the one above it in the new file"),
        ["tip.ed.aDown"] = ("למטה\nהפס יבוא בקובץ החדש אחרי הפס שמתחתיו",
                        "Down\nThe track comes after the one below it in the new file"),
        ["tip.ed.sUp"] = ("למעלה\nהכתוביות יבואו בקובץ החדש לפני אלה שמעליהן",
                        "Up\nThese subtitles come before the ones above them in the new file"),
        ["tip.ed.sDown"] = ("למטה\nהכתוביות יבואו בקובץ החדש אחרי אלה שמתחתיהן",
                        "Down\nThese subtitles come after the ones below them in the new file"),
        ["tip.ed.o.orig"] = ("חזרה לסדר של הקובץ\nמחזיר את הסדר שהיה בקובץ. שאר השינויים נשארים",
                        "Back to the file's order\nPuts them back in the file's own order. The other changes stay"),
        ["tip.ed.c.clear"] = ("מחיקת כל הפרקים\nהקובץ החדש ייכתב בלי פרקים. כפתור ההחזרה מחזיר אותם",
                        "Delete all chapters\nThe new file is written without chapters. The Undo " +
                        "brings them back"),
        ["tip.ed.c.start"] = ("זמן ההתחלה\nבשעות, דקות ושניות, כמו 1:05:30. הרשימה מסתדרת לפי הזמנים",
                        "Start\nIn hours, minutes and seconds, such as 1:05:30. The list keeps itself " +
                        "in time order"),
        ["tip.ed.c.name"] = ("שם הפרק\nהשם שהנגן מציג לפרק", "Chapter name\nThe name the player shows for the chapter"),
        ["tip.ed.c.mb"] = ("שמות מ-MusicBrainz\nלהופעה: מחפש אותה ב-MusicBrainz ונותן לכל פרק את השם של השיר שלו. הזמנים לא משתנים, וכפתור ההחזרה מחזיר את השמות הקודמים",
                        "Names from MusicBrainz\nFor a concert: finds it on MusicBrainz and names " +
                        "each chapter after its song. The times stay as they are, and the Undo " +
                        "brings the old names back"),
        ["tip.mb.words"] = ("מה לחפש\nהאמן, שם ההופעה או שניהם. הכלי ממלא כאן את מה שהוא קורא מהקובץ", "What to look for\nThe artist, the concert's name or both. The tool fills in what it reads from the file"),
        ["tip.mb.search"] = ("חיפוש\nמחפש ב-MusicBrainz את המילים שבשורה", "Search\nLooks for the words in the line on MusicBrainz"),
        ["tip.mb.release"] = ("{0}\nמציג את השירים של ההופעה הזו ליד הפרקים", "{0}\nShows this release's songs beside the chapters"),
        ["tip.mb.disc"] = ("דיסק\nאילו שירים הולכים לפרקים: של דיסק אחד, או של כל הדיסקים לפי הסדר", "Disc\nWhich songs go to the chapters: one disc's, or all the discs' in order"),
        ["tip.mb.earlier"] = ("פרק אחד קודם\nמזיז את כל השירים פרק אחד אחורה", "A chapter earlier\nMoves all the songs back by one chapter"),
        ["tip.mb.later"] = ("פרק אחד אחר כך\nמזיז את כל השירים פרק אחד קדימה, למשל כשהפרק הראשון הוא פתיחה בלי שיר", "A chapter later\nMoves all the songs on by one chapter, for example when the first chapter is an opening with no song"),
        ["tip.mb.use"] = ("שימוש בשמות\nנותן לפרקים את השמות שבתצוגה. הזמנים לא משתנים, וכפתור ההחזרה מחזיר את השמות הקודמים", "Use the names\nGives the chapters the names shown. The times stay as they are, and the Undo brings the old names back"),
        ["tip.about.mb"] = ("musicbrainz.org\nפותח את האתר של MusicBrainz בדפדפן", "musicbrainz.org\nOpens MusicBrainz's site in your browser"),
        ["tip.ed.c.src"] = ("מקור\nמחזיר את הפרקים של קובץ המקור כמו שהיו, הזמנים והשמות. כל שינוי בפרקים מתבטל, וכפתור ההחזרה מחזיר אותו",
                        "Original\nPuts back the source file's own chapters as they were, their times " +
                        "and names. Every change to the chapters is dropped, and the Undo brings it back"),
        ["tip.ed.c.src0"] = ("מקור\nבקובץ המקור אין פרקים, ולכן הקובץ החדש ייכתב בלי פרקים. כפתור ההחזרה מחזיר את הפרקים שהיו",
                        "Original\nThe source file has no chapters, so the new file is written without " +
                        "any. The Undo brings back the ones there were"),
        ["tip.ed.c.addEnd"] = ("הוספת פרק\nמוסיף פרק באמצע הפרק הארוך ביותר, עם שם ריק שאפשר לכתוב מיד. הרשימה מסתדרת לפי הזמנים",
                        "Add a chapter\nAdds a chapter in the middle of the longest one, its name " +
                        "empty and ready to type. The list keeps itself in time order"),
        ["tip.ed.c.play"] = ("ניגון מכאן\nפותח חלון קטן שמנגן את הסרט מתחילת הפרק הזה, עם הזמן עליו",
                        "Play from here\nOpens a small window that plays the film from this chapter's " +
                        "start, with the time on it"),
        ["tip.play.play"] = ("ניגון\nממשיך לנגן. גם מקש הרווח", "Play\nGoes on playing. The Space key does it too"),
        ["tip.play.pause"] = ("השהיה\nעוצר את הניגון. גם מקש הרווח", "Pause\nStops the playing. The Space key does it too"),
        ["tip.mb.sync"] = ("סנכרון\nמתאים כל שיר לפרק שהאורך שלו הכי קרוב, לפי הסדר. פרקים בלי שיר, כמו פתיחה או דיבור, נשארים עם השם שלהם. כפתור ההחזרה מחזיר את מה שהיה",
                        "Sync\nMatches each song to the chapter nearest its length, in order. Chapters " +
                        "with no song, such as an opening or a speech, keep their names. The Undo " +
                        "brings back what was there"),
        ["tip.mb.edit"] = ("עריכת השם\nאפשר גם ללחוץ על השם, או על F2. Enter שומר, ו-Esc מחזיר את מה שהיה", "Edit the name\nOr click the name, or press F2. Enter keeps it, Esc puts back what was there"),
        ["tip.mb.back"] = ("חזרה לשם המקורי\n{0}", "Back to the original name\n{0}"),
        ["tip.mb.box"] = ("שם הפרק\nEnter שומר, ו-Esc מחזיר את מה שהיה", "The chapter's name\nEnter keeps it, Esc puts back what was there"),
        ["tip.mb.name"] = ("{0}\nבפרק הזה אין שיר, והוא נשאר עם השם שלו. לחיצה על השם, או F2, נותנת לו שם משלך",
                        "{0}\nThis chapter has no song and keeps its own name. Click the name, or press " +
                        "F2, to give it a name of your own"),
        ["tip.mb.typed"] = ("{0}\nהשם שכתבת לפרק הזה. הוא נשאר עם הפרק גם כשהשירים זזים. לחיצה עליו, או F2, משנה אותו",
                        "{0}\nThe name you gave this chapter. It stays with the chapter when the songs " +
                        "move. Click it, or press F2, to change it"),
        ["tip.mb.save"] = ("שמירה\nשומר את העבודה כאן וסוגר את החלון. כשפותחים שוב את השמות מ-MusicBrainz לסרט הזה, ממשיכים מאותה נקודה",
                        "Save\nKeeps the work here and closes the window. Opening the names from " +
                        "MusicBrainz for this film again goes on from there"),
        ["tip.mb.over"] = ("התחלה מחדש\nמוותר על העבודה שנשמרה ומחפש מההתחלה. כפתור ההחזרה מחזיר אותה",
                        "Start over\nLets the saved work go and searches afresh. The Undo brings it back"),
        ["tip.mb.drag"] = ("{0}\nגוררים את השיר לפרק אחר, והשירים שבדרך זזים במקום אחד. גם Alt עם חץ למעלה או למטה מזיז אותו פרק אחד. לחיצה על השם, או F2, משנה אותו",
                        "{0}\nDrag the song to another chapter; the songs on the way move over by one. " +
                        "Alt with the Up or Down arrow moves it one chapter too. Click the name, or " +
                        "press F2, to change it"),
        ["tip.ch.play"] = ("ניגון מתחילת הפרק\nפותח את הנגן הקטן מתחילת הפרק הזה", "Play from the chapter's start\nOpens the small player at this chapter's start"),
        ["tip.ed.c.del"] = ("מחיקת הפרק\nהפרק נמחק, וכפתור ההחזרה שמופיע מיד מחזיר אותו", "Delete the chapter\nThe chapter is deleted; the Undo shown right after brings it back"),
        ["tip.set.reset"] = ("אפס הגדרות\nמחזיר את כל ההגדרות לברירת המחדל. שום דבר לא נשמר עד הלחיצה על שמירה", "Reset settings\nPuts every setting back to its default. Nothing is kept until you save"),
        ["tip.set.save"] = ("שמירה\nשומר את ההגדרות. הן חלות על כל סרט שמתחיל מעכשיו", "Save\nKeeps the settings. They count for every film that starts from now on"),
        ["tip.set.x"] = ("סגירה\nסוגר את ההגדרות בלי לשמור, כמו ביטול", "Close\nCloses the settings without saving, as Cancel does"),
        ["tip.set.tab.a"] = ("פס הקול\nהפס החדש שהכלי יוצר, הקצב שלו, ומה קורה לפס המקורי", "Sound track\nThe new track the tool makes, its rate, and what happens to the original track"),
        ["tip.set.tab.v"] = ("התמונה\nרמת הכיווץ כשהתמונה נוצרת מחדש: כמה קטן הקובץ וכמה מהאיכות נשמר", "Picture\nThe compression level when the picture is made again: how small the file and how much of the quality is kept"),
        ["tip.set.tab.lang"] = ("שפה\nשפת הכלי: עברית או אנגלית, כל אחת עם הדגל שלה", "Language\nThe tool's language: Hebrew or English, each with its flag"),
        ["tip.set.lang"] = ("{0}\nמחליף את הכלי לשפה הזו מיד. הבחירה נשמרת לפעם הבאה", "{0}\nSwitches the tool to this language at once. The choice is kept for next time"),
        ["tip.set.tab.tv"] = ("הטלוויזיה שלי\nמה הטלוויזיה מנגנת בעצמה: חיפוש ברשת, בחירה ידנית והמתגים", "My TV\nWhat the TV plays by itself: a search on the network, a choice by hand and the switches"),
        ["tip.set.q"] = ("{0}%\n{1}", "{0}%\n{1}"),
        ["tip.set.rate"] = ("\u200E{0} kb/s\nקצב גבוה יותר נותן איכות טובה יותר וקובץ גדול יותר", "{0} kb/s\nA higher rate gives better quality and a bigger file"),
        ["tip.set.auto"] = ("חיפוש אוטומטי\nמחפש טלוויזיות LG ברשת ומתאים את המתגים לפי הדגם. אפשר לשנות כל מתג אחרי זה", "Find my TV\nLooks for LG TVs on the network and sets the switches by the model. Any switch can still be changed after"),
        ["tip.set.tvPick"] = ("{0}\nהמתגים מותאמים לפי מה שידוע על הדגם הזה", "{0}\nThe switches are set by what is known of this model"),
        ["tip.set.man"] = ("{0}\nהמתגים מותאמים לפי מה שידוע על טלוויזיות כאלה מהשנה שנבחרה. אפשר לשנות כל מתג אחרי זה", "{0}\nThe switches are set by what is known of such TVs from the year chosen. Any switch can still be changed after"),
        ["tip.set.manOther"] = ("{0}\nבלי התאמה מוכנה: כל מתג לבחירתך", "{0}\nNo ready setup: every switch is yours to set"),
        ["tip.set.yearLess"] = ("שנה מוקדמת יותר", "An earlier year"),
        ["tip.set.yearMore"] = ("שנה מאוחרת יותר", "A later year"),
        ["tip.set.model"] = ("שם הדגם\nמקלידים את שם הדגם של הטלוויזיה, והכלי מתאים את המתגים לפיו", "Model\nType your TV's model name, and the tool sets the switches by it"),
        ["tip.set.modelSet"] = ("התאמה\nמתאים את המתגים לפי שם הדגם שהוקלד", "Set\nSets the switches by the model name typed"),
        ["tip.disc.chapters"] = ("לשמור את הפרקים\nהפרקים של הדיסק נשמרים בקובץ, והנגן יכול לקפוץ ביניהם", "Keep the chapters\nThe disc's chapters are kept in the file, so the player can jump between them"),
        ["tip.disc.title"] = ("בחירת הכותר\nכותר מסומן מומר: הסרט הראשי לקובץ של הסרט, וכל תוספת לקובץ משלה בתיקייה Extras", "Choose the title\nA ticked title is converted: the main film into the film's file, and each extra into a file of its own in an Extras folder"),
        ["tip.disc.save"] = ("שמירה\nשומר את הבחירה מהדיסק. היא נכתבת בזמן ההמרה", "Save\nKeeps the disc's choice. It is written when it is converted"),
        ["tip.lp.search"] = ("חיפוש שפה\nמקלידים חלק משם השפה או מהקוד שלה, והרשימה מצטמצמת", "Find a language\nType part of the language's name or code, and the list narrows down"),
        ["tip.lp.clear"] = ("ניקוי הבחירה\nמוריד את הסימון מכל השפות", "Clear\nUnticks every language"),
        ["tip.lp.tile"] = ("{0}\nלחיצה בוחרת את השפה, ולחיצה נוספת מוציאה אותה מהבחירה", "{0}\nA click picks the language, another one lets it go"),
        ["tip.lp.save"] = ("שמירה\nשומר את השפות שלך לפעם הבאה", "Save\nKeeps your languages for next time"),
        ["tip.cn.user"] = ("שם משתמש\nשם המשתמש שבו מתחברים ל-NAS", "User name\nThe user name you sign in to the NAS with"),
        ["tip.cn.pass"] = ("סיסמה\nהסיסמה של שם המשתמש ב-NAS. הכלי לא שומר אותה", "Password\nThe NAS user's password. The tool doesn't keep it"),
        ["tip.cn.go"] = ("התחברות\nמתחבר לשיתוף בשם המשתמש הזה, והעבודה ממשיכה מאותה נקודה", "Connect\nConnects to the share as this user, and the work goes on from the same point"),
        ["tip.help.guide"] = ("מדריך שימוש\nהשלבים, מבחירת התיקייה ועד קובץ בדוק", "How to use it\nThe steps, from choosing the folder to a checked file"),
        ["tip.help.caps"] = ("יכולות\nכל מה שהכלי יודע לעשות", "Features\nEverything the tool can do"),
        ["tip.close"] = ("סגירה\nסוגר את החלון", "Close\nCloses the window"),
        ["tip.toast.close"] = ("סגירה\nסוגר את ההודעה", "Close\nCloses the note"),
        ["tip.ask.go"] = ("{0}\nמאשר ועושה את מה שכתוב בשאלה", "{0}\nConfirms, and does what the question says"),
        ["tip.ask.no"] = ("{0}\nסוגר את השאלה בלי לעשות דבר", "{0}\nCloses the question without doing anything"),

        // What the computer is up to, while the tool gets on with its work.
        ["sys.cpu"] = ("מעבד", "Processor"),
        ["sys.gpu"] = ("מעבד גרפי", "GPU"),
        ["sys.mem"] = ("זיכרון", "Memory"),
        ["sys.disk"] = ("אחסון · {0}", "Storage · {0}"),
        ["sys.cores"] = ("{0} ליבות", "{0} cores"),
        ["sys.cpuWork"] = ("ההמרה {0}% · אחרים {1}%", "Converting {0}% · others {1}%"),
        ["sys.memOf"] = ("\u200E{0}\u200E מתוך \u200E{1} GB\u200E", "{0} of {1} GB"),
        ["sys.free"] = ("{0} פנויים מתוך {1}", "{0} free of {1}"),
        ["sys.noDisk"] = ("לא ידוע", "Not known"),
        ["sys.tasks"] = ("מנהל המשימות", "Task Manager"),
        ["sys.busy.t"] = ("המחשב עמוס - ההמרה תיקח יותר זמן", "The computer is busy - the conversion will take longer"),
        ["sys.busy.mem"] = ("הזיכרון כמעט מלא ({0}%). סגירת תוכנות שלא בשימוש תפנה אותו: {1}", "The memory is nearly full ({0}%). Closing programs not in use frees it: {1}"),
        ["sys.busy.memNone"] = ("הזיכרון כמעט מלא ({0}%). סגירת תוכנות שלא בשימוש תפנה אותו", "The memory is nearly full ({0}%). Closing programs not in use frees it"),
        ["sys.busy.cpu"] = ("תוכנות אחרות תופסות {0}% מהמעבד: {1}. סגירתן תקצר את ההמרה", "Other programs take {0}% of the processor: {1}. Closing them shortens the conversion"),
        ["sys.busy.cpuNone"] = ("תוכנות אחרות תופסות {0}% מהמעבד. סגירתן תקצר את ההמרה", "Other programs take {0}% of the processor. Closing them shortens the conversion"),
        ["sys.busy.restart"] = ("המחשב דולק כבר {0} ימים והזיכרון עמוס ({1}%). הפעלה מחדש תפנה אותו: השהה, צא מהכלי והפעל את המחשב מחדש - התור ימשיך מאותה נקודה כשתפתח אותו שוב", "The computer has been on for {0} days and its memory is full ({1}%). A restart frees it: pause, leave the tool and restart the computer - the queue goes on from the same point when you open it again"),
        ["tip.sys.cpu"] = ("מעבד\nכמה מהמעבד עסוק עכשיו. בזמן עבודה: כמה מזה ההמרה וכמה תוכנות אחרות", "Processor\nHow much of the processor is busy now. While working: how much of it is the conversion and how much other programs"),
        ["tip.sys.gpu"] = ("מעבד גרפי\nכמה מהמעבד הגרפי עסוק עכשיו - החלק העסוק ביותר שלו, כמו במנהל המשימות. כשההמרה נעזרת בו: כמה מזה ההמרה וכמה תוכנות אחרות", "GPU\nHow much of the graphics processor is busy now - its busiest part, as in Task Manager. When the conversion uses it: how much of it is the conversion and how much other programs"),
        ["tip.sys.mem"] = ("זיכרון\nכמה מהזיכרון בשימוש. כשהוא כמעט מלא, המחשב מאט וההמרה מתארכת", "Memory\nHow much of the memory is in use. When it is nearly full the computer slows down and the conversion takes longer"),
        ["tip.sys.disk"] = ("אחסון\nכמה מקום פנוי במקום שאליו נכתבים הקבצים החדשים", "Storage\nHow much room is free where the new files are written"),
        ["tip.sys.tasks"] = ("מנהל המשימות\nפותח את מנהל המשימות של Windows, שם רואים אילו תוכנות תופסות הכי הרבה ואפשר לסגור אותן", "Task Manager\nOpens Windows' Task Manager, where you see which programs take the most and can close them"),
        ["tip.sys.close"] = ("סגירת ההמלצה\nההמלצה לא תופיע שוב בשעה הקרובה", "Close the advice\nThe advice won't come back in the next hour"),

        // Leaving with the queue's place kept, to resume where it stopped on a
        // later open - updating the tool, or restarting the computer - instead of
        // finishing the queue as a film cancelled every time.
        ["q.leave"] = ("יציאה ושמירת המקום", "Leave and keep the place"),
        ["q.ask.leave"] = ("לצאת ולהמשיך אחר כך?", "Leave and go on later?"),
        ["q.ask.leavex"] = ("ההמרה נעצרת עכשיו והתור נשמר. כשתפתח שוב את הכלי, \"המשך מאיפה שעצרת\" ימשיך מאותה נקודה: סרט שהתמונה שלו נוצרת מחדש ממשיך מהמקום שאליו הגיע, וסרט שרק מועתק מתחיל שוב מההתחלה - זה קצר", "The conversion stops now and the queue is kept. When you open the tool again, \"Go on from where you stopped\" carries on from the same point: a film whose picture is made again goes on from where it got to, and a film that is only copied starts again from the beginning - that is quick"),
        ["t.q.leaving"] = ("שומר את המקום ויוצא", "Keeping the place and leaving"),
        ["t.q.reading"] = ("מחזיר את התור מהפעם הקודמת", "Bringing back the queue from last time"),
        ["t.q.back"] = ("התור חזר כמו שהשארת אותו", "The queue is back as you left it"),
        ["t.q.back1x"] = ("סרט אחד מחכה. \"המשך מאיפה שעצרת\" ממשיך מאותה נקודה", "One film is waiting. \"Go on from where you stopped\" carries on from the same point"),
        ["t.q.backx"] = ("{0} סרטים מחכים. \"המשך מאיפה שעצרת\" ממשיך מאותה נקודה", "{0} films are waiting. \"Go on from where you stopped\" carries on from the same point"),
        ["t.q.lost"] = ("{0} סרטים מהתור לא נמצאו ולא חזרו אליו", "{0} films of the queue weren't found and didn't come back to it"),
        ["q.goOn"] = ("המשך מאיפה שעצרת", "Go on from where you stopped"),
        ["q.pos.from"] = ("ממתין, מקום {0} בתור · ממשיך מ-{1}%", "Waiting, number {0} in the queue · goes on from {1}%"),
        ["st.join"] = ("מחבר את החלקים {0}%", "Joining the parts {0}%"),
        ["tip.q.leave"] = ("יציאה ושמירת המקום\nהכלי נסגר והתור נשמר. בפתיחה הבאה לוחצים \"המשך מאיפה שעצרת\" וההמרה ממשיכה מאותה נקודה. טוב לעדכון של הכלי או להפעלה מחדש של המחשב", "Leave and keep the place\nThe tool closes and the queue is kept. Next time, \"Go on from where you stopped\" carries the conversion on from the same point. Good for updating the tool or restarting the computer"),
    };
}
