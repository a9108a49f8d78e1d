/*
 * Data holder for a named template's start line, start file and lines.
 */
using System.Collections;


namespace WELDEREN
{
    public class TemplateStruct
    {
        public string TemplateName;
        public int StartLine;
        public string StartFileName;
        public ArrayList Lines;
    }
}
