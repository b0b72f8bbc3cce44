using System;
using System.Collections.Generic;
using System.Linq;

namespace RonDel_25
{
    /// <summary>
    /// Parameter Klasse
    ///
    /// Beispiel: args = new Args(new string[] { "-s", "warum", "-abc", "-aut", "-123"} );
    ///           args.IsSet("aut")        => true
    ///           args.IsSet("aut","fu")   => true    (eines der Wörter)
    ///           args["s"]                => { "warum" }
    ///           args.IsSet("fu")         => false
    /// </summary>
    internal class Args
    {
        /// <summary>
        /// The dictionary is static, so every Args instance shares and adds to the same options; a
        /// second instance sees the options of the first.
        /// </summary>
        static Dictionary<string, List<string>> _options = new Dictionary<string, List<string>>();

        public Args(string[] l)
        {
            if (l == null)
            {
                // Keine Parameter
                return;
            }
            if (l.Length == 0)
            {
                // keine Parameter
                return;
            }

            // Default Anhang .. erster Strich

            string currentOption = "0";
            // Values before any option go to the key "0", so "RonDel C:\tmp *.log -s" stores the
            // path and mask under args["0"] and an empty list under "s".
            for (int i = 0; i < l.Count(); i++)
            {
                if (ReadIsOpt(l[i]))
                {
                    // den Strich entfernen
                    string option = l[i].Substring(1).Trim().ToLower();
                    // Registering the option with no value lets IsSet report flags such as "-s"
                    // that carry no values.
                    AddValue(option);
                    // Later non-option entries attach to this option until the next one starts, so
                    // "-xf *.mp4 *.zip" gives args["xf"] two masks.
                    currentOption = option;
                }
                else
                {
                    // Den Wert anfügen an letztes gefundenes "-"
                    AddValue(currentOption, l[i]);
                }
            }
        }

        /// <summary>
        /// Wenn der erste Buchstabe '-' oder '/' ist,
        /// wird der Eintrag als optionaler Parameter gelesen
        /// </summary>
        /// <param name="l"></param>
        /// <returns>true - wenn ein optionaler Parameter</returns>
        static bool ReadIsOpt(string l)
        {
            if (l.StartsWith('-'))
                return true;

            // A leading slash also counts as an option, so an absolute Unix path given as a value
            // would be read as an option name.
            if (l.StartsWith('/'))
                return true;

            return false;
        }

        public void AddValue(string p, IEnumerable<string> e)
        {
            foreach (string e1 in e)
            {
                if (!string.IsNullOrWhiteSpace(e1))
                {
                    AddValue(p, e1);
                }
            }
        }

        /// <summary>
        /// Anfügen an eine Option.
        /// Es können mehrere Werte angefügt werden.
        /// </summary>
        /// <param name="p">Name der Option</param>
        /// <param name="e">Werte, Zusätzliche Parameter für den Wert</param>
        public void AddValue(string p, string e = "")
        {
            // Names and values are both lowered, so masks and paths reach callers in lower case
            // whatever was typed.
            p = p.Trim().ToLower();
            e = e.Trim().ToLower();

            // A repeated option keeps its first list and appends the new values, so "-xf a -xf b"
            // gives { "a", "b" }.
            if (!IsSet(p))
            {
                _options.Add(p, new List<string>());
            }
            // Blank values are dropped, leaving the option set with an empty list.
            if (!string.IsNullOrWhiteSpace(e))
            {
                _options[p].Add(e);
            }
        }

        public List<string> this[string p]
        {
            get
            {
                // Unlike AddValue and IsSet, the indexer does not trim or lower the key, so
                // callers must pass the lower-case name.
                if (_options.ContainsKey(p))
                {
                    return _options[p];
                }
                else
                {
                    // A missing option yields a fresh empty list; adding to it changes nothing
                    // stored.
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Eine oder mehrere der Optionen gesetzt sind.
        ///
        /// Beispiel: args = new Args(new string[] {"-berta", "schmarta", "-abc", "-xyz", "-123"} );
        ///           args.IsSet("xyz")        => true
        ///           args.IsSet("xyz","123")  => true    (eines der Wörter)
        ///           args.IsSet("unbekannt")  => false
        /// Die Optionen sind intern ohne Strich gespeichert.
        /// Bei `RonDel -xf *.* *.txt` wird `IsSet("xf")` => true ergeben, die Werte liefert `args["xf"]`
        /// </summary>
        /// <param name="p0">Optionen: Suchparamter. Kombinationen =oder</param>
        /// <returns></returns>
        public bool IsSet(
            string p0,
            string? p1 = null,
            string? p2 = null,
            string? p3 = null,
            string? p4 = null,
            string? p5 = null,
            string? p6 = null,
            string? p7 = null,
            string? p8 = null
            )
        {
            // The parameters not given stay null and are skipped by the array overload, which
            // allows up to nine alternatives.
            return IsSet(new string[] { p0, p1, p2, p3, p4, p5, p6, p7, p8 });
        }

        /// <summary>
        /// Eine oder mehrere der Optionen gesetzt sind.
        ///
        /// Beispiel: args = new Args(new string[] {"-berta", "schmarta", "-abc", "-xyz", "-123"} );
        ///           args.IsSet("xyz")        => true
        ///           args.IsSet("xyz","123")  => true    (eines der Wörter)
        ///           args.IsSet("unbekannt")  => false
        /// Die Optionen sind intern ohne Strich gespeichert
        /// </summary>
        /// <param name="p">Optionen: Suchparamter. Kombinationen =oder</param>
        /// <returns></returns>
        public bool IsSet(string[] p)
        {
            foreach (string p1 in p)
            {
                if (!string.IsNullOrWhiteSpace(p1))
                {
                    string p2 = p1.Trim().ToLower();
                    // Any one match is enough, so the check is an OR across all names given.
                    if (_options.ContainsKey(p2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Liefert den ersten Wert einer Option als Zahl
        /// </summary>
        /// <param name="p">Name der Option</param>
        /// <param name="d">Vorgabe, wenn kein oder kein gültiger Wert vorhanden ist</param>
        /// <returns>den ersten Wert als Zahl, sonst d</returns>
        public int GetFirstInt(string p, int d = 0)
        {
            p = p.Trim().ToLower();

            if (IsSet(p) && _options[p].Count > 0)
            {
                try
                {
                    // Only the first value is read; "-rest 5 7" gives 5, and text or a number past
                    // the Int32 range falls back to d.
                    return Convert.ToInt32(_options[p][0]);
                }
                catch (Exception)
                {
                    return d;
                }
            }
            else
            {
                return d;
            }
        }
    }
}
