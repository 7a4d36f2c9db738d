using System;
using System.Globalization;
using System.Text;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// Text helpers for the stored comments. With iUnicode 1 a comment is kept as rich text whose
    /// non-ASCII characters are written as RTF Unicode escapes (\uN?), so it survives any code
    /// page; with iUnicode 0 it is kept as plain text.
    /// </summary>
    public static class General
    {
        private const string RtfHeader = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Microsoft Sans Serif;}}\f0 ";

        /// <summary>
        /// 1 when comments are stored as Unicode rich text, 0 (the default) for plain text. Set by
        /// the program from its settings.
        /// </summary>
        public static int iUnicode = 0;

        /// <summary>
        /// The UTF-8 bytes of text; null gives no bytes.
        /// </summary>
        public static byte[] ConvertStringToBytes(string text)
        {
            if (text == null)
            {
                return new byte[0];
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Writes text as rich text into rtf. Text that already is rich text is copied as it is.
        /// Returns false, leaving rtf unchanged, when text is null.
        /// </summary>
        public static bool TextToRtf(ref string text, ref string rtf)
        {
            if (text == null)
            {
                return false;
            }
            if (IsRtf(text))
            {
                rtf = text;
                return true;
            }

            StringBuilder sb = new StringBuilder(RtfHeader);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        sb.Append('\\').Append(c);
                        break;
                    case '\r':
                        // "\r\n" is one line break.
                        if (i + 1 < text.Length && text[i + 1] == '\n')
                        {
                            i++;
                        }
                        sb.Append(@"\par ");
                        break;
                    case '\n':
                        sb.Append(@"\par ");
                        break;
                    case '\t':
                        sb.Append(@"\tab ");
                        break;
                    default:
                        if (c < 128)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            // RTF writes the UTF-16 unit as a signed 16-bit number, followed by
                            // one fallback character for readers without Unicode.
                            sb.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        }
                        break;
                }
            }
            sb.Append('}');
            rtf = sb.ToString();
            return true;
        }

        /// <summary>
        /// The plain text of rich text: the text of the document's body with its line breaks, tabs
        /// and Unicode and hex escapes resolved; font tables and other destinations are skipped.
        /// Text that is not rich text is returned as it is.
        /// </summary>
        public static string getTextU(ref string rtf)
        {
            if (!IsRtf(rtf))
            {
                return rtf;
            }

            StringBuilder sb = new StringBuilder();
            // Per group: whether its text is skipped, and how many fallback characters follow \uN.
            System.Collections.Generic.Stack<bool> skipStack = new System.Collections.Generic.Stack<bool>();
            System.Collections.Generic.Stack<int> ucStack = new System.Collections.Generic.Stack<int>();
            bool skip = false;
            int uc = 1;
            int fallbackToSkip = 0;
            int i = 0;
            while (i < rtf.Length)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipStack.Push(skip);
                    ucStack.Push(uc);
                    fallbackToSkip = 0;
                    i++;
                }
                else if (c == '}')
                {
                    if (skipStack.Count > 0)
                    {
                        skip = skipStack.Pop();
                        uc = ucStack.Pop();
                    }
                    fallbackToSkip = 0;
                    i++;
                }
                else if (c == '\\')
                {
                    i = ReadControl(rtf, i + 1, sb, ref skip, ref uc, ref fallbackToSkip);
                }
                else if (c == '\r' || c == '\n')
                {
                    // Line ends in the RTF source are not text.
                    i++;
                }
                else
                {
                    if (fallbackToSkip > 0)
                    {
                        fallbackToSkip--;
                    }
                    else if (!skip)
                    {
                        sb.Append(c);
                    }
                    i++;
                }
            }
            return sb.ToString();
        }

        private static bool IsRtf(string text)
        {
            return text != null && text.StartsWith(@"{\rtf", StringComparison.Ordinal);
        }

        /// <summary>
        /// Reads one control word or control symbol starting after its backslash and returns the
        /// position after it.
        /// </summary>
        private static int ReadControl(string rtf, int i, StringBuilder sb, ref bool skip, ref int uc, ref int fallbackToSkip)
        {
            if (i >= rtf.Length)
            {
                return i;
            }
            char c = rtf[i];
            if (!char.IsLetter(c))
            {
                // Control symbol.
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        Emit(sb, c, skip, ref fallbackToSkip);
                        return i + 1;
                    case '\'':
                        if (i + 2 < rtf.Length)
                        {
                            int code;
                            if (int.TryParse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                Emit(sb, Encoding.GetEncoding(1252).GetString(new byte[] { (byte)code })[0], skip, ref fallbackToSkip);
                            }
                        }
                        return i + 3;
                    case '*':
                        // {\* ...} is a destination that readers may ignore.
                        skip = true;
                        return i + 1;
                    case '~':
                        Emit(sb, '\u00A0', skip, ref fallbackToSkip);
                        return i + 1;
                    case '\r':
                    case '\n':
                        Emit(sb, '\n', skip, ref fallbackToSkip);
                        return i + 1;
                    default:
                        return i + 1;
                }
            }

            int start = i;
            while (i < rtf.Length && char.IsLetter(rtf[i]))
            {
                i++;
            }
            string word = rtf.Substring(start, i - start);
            int paramStart = i;
            if (i < rtf.Length && rtf[i] == '-')
            {
                i++;
            }
            while (i < rtf.Length && char.IsDigit(rtf[i]))
            {
                i++;
            }
            string param = rtf.Substring(paramStart, i - paramStart);
            // One space ends the control word and belongs to it.
            if (i < rtf.Length && rtf[i] == ' ')
            {
                i++;
            }

            int number;
            bool hasNumber = int.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            switch (word)
            {
                case "par":
                case "line":
                    Emit(sb, '\n', skip, ref fallbackToSkip);
                    break;
                case "tab":
                    Emit(sb, '\t', skip, ref fallbackToSkip);
                    break;
                case "uc":
                    if (hasNumber)
                    {
                        uc = number;
                    }
                    break;
                case "u":
                    if (hasNumber)
                    {
                        if (!skip)
                        {
                            sb.Append((char)(short)number);
                        }
                        fallbackToSkip = uc;
                    }
                    break;
                case "fonttbl":
                case "colortbl":
                case "stylesheet":
                case "info":
                case "pict":
                case "header":
                case "footer":
                    skip = true;
                    break;
            }
            return i;
        }

        private static void Emit(StringBuilder sb, char c, bool skip, ref int fallbackToSkip)
        {
            if (fallbackToSkip > 0)
            {
                fallbackToSkip--;
                return;
            }
            if (!skip)
            {
                sb.Append(c);
            }
        }
    }
}
