/*
 * Describes one module of a pattern row, parsed from a text code. A leading "-" marks the right
 * edge, a trailing "-" the left edge and a trailing "*" a fixed module; anything else repeats.
 * Comma-separated block names are followed by an optional "(from:to)" or "(value)" range, which
 * FacadeLayout.TestBounds reads. A code that fails parsing leaves Code or BlockNames unset, which
 * IsValid reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelviNix.Facades
{
    public class FacadeModule
    {
        public string Code { get; set; }

        public List<BlockName> BlockNames { get; set; }

        public ModulePostion Position { get; set; }

        public double From { get; set; }

        public double To { get; set; }

        public ICollection<FacadeRow> FacadeRows { get; set; }

        /// <summary>
        /// Recomputed on every read from Code and BlockNames.
        /// </summary>
        public bool IsValid { get { return ValidTest (); } }
        

        /// <summary>
        /// Возвращает отображаемое на экран значение свойства «Код»
        /// </summary>
        public override string ToString()
        {
            return Code;
        }

        private bool ValidTest()
        {
            if (string.IsNullOrEmpty(Code))
            {
                return false;
            }
            if (BlockNames == null || !BlockNames.Any())
            {
                return false;
            }
            return true;
        }

        public FacadeModule()
        {
        }

        public FacadeModule(string code)
        {
            // From stays 0 and To becomes 1, so as a fraction the range spans the whole facade
            // width unless the code narrows it.
            To = 1;
            if (string.IsNullOrEmpty(code))
            {
                return;
            }

            // The trailing "-" is stripped before matching, and Left takes precedence over the
            // right and fix markers; "A-" gives a Left module with code "A".
            if (code.EndsWith("-"))
            {
                Position = ModulePostion.Left;
                code = code.Substring(0, code.Length-1);
            }

            // More than one parenthesised group leaves Code and BlockNames null, so the module is
            // invalid.
            if (Regex.Matches(code, @"\([^\(]*\)").Count > 1)
            {
                return;
            }
            // "right" takes a leading "-", "blocks" runs up to the first "(" or "*", "adj" is the
            // text inside the parentheses and "fix" is a "*". For example, "A,B(0.2:0.8)*" gives
            // blocks "A,B", a Fix position, From 0.2 and To 0.8.
            Match match = Regex.Match(code, @"(?<right>^-)?(?<blocks>[^\(^*]*)(?!-$)\(?(?<adj>[^\)^*]*)?\)?(?<fix>\*)?");

            if (!match.Success)
            {
                return;
            }

            if (Position != ModulePostion.Left)
            {
                if (!string.IsNullOrEmpty(match.Groups["right"].Value))
                {
                    Position = ModulePostion.Right;
                }
                else if (!string.IsNullOrEmpty(match.Groups["fix"].Value))
                {
                    Position = ModulePostion.Fix;
                }
                else
                {
                    Position = ModulePostion.Repeat;
                }   
            }

            if (!string.IsNullOrEmpty(match.Groups["adj"].Value))
            {
                // en-US so that "." is the decimal separator regardless of the machine's culture.
                var culture = new CultureInfo("en-US");
                var adj = match.Groups["adj"].Value.Split(':');
                if (adj.Length > 1)
                {
                    try
                    {
                        From = double.Parse(adj[0], culture);
                        To = double.Parse(adj[1], culture);
                    }
                    catch
                    {
                        // A failed parse returns before BlockNames and Code are set, so the module
                        // is invalid.
                        From = 0;
                        To = 0;
                        return;
                    }
                }
                else
                {
                    try
                    {
                        From = double.Parse(adj[0], culture);
                        // A single value gives a point range, with From equal to To.
                        To = From;
                    }
                    catch
                    {
                        From = 0;
                        To = 0;
                        return;
                    }
                }
            }
            // Names are trimmed and empty entries are dropped, so "A, ,B" gives A and B.
            var blocks = match.Groups["blocks"].Value.Split(',')
                .Select(bn => bn.Trim()).Where(bn => !string.IsNullOrEmpty(bn)).ToList();

            BlockNames = blocks.Select(c => new BlockName() {Name = c}).ToList();
            Code = code;
        }

        /// <summary>
        /// BlockNames becomes a new list holding the same elements; FacadeRows is not copied.
        /// </summary>
        public FacadeModule(FacadeModule other)
        {
            if (other.BlockNames != null)
            {
                BlockNames = new List<BlockName>(other.BlockNames);
            }
            From = other.From;
            To = other.To;
            Code = other.Code;
            Position = other.Position;
        }
    }
}
