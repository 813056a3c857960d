/*
 * Marks a method with the command name that GetCammand compares against a binder's Cammand name.
 */
using System;

namespace WelviVio
{
    /// <summary>
    /// Cmd标记
    /// </summary>
    public class CmdAttribute : Attribute
    {
        private string _name;
        public CmdAttribute(string cmdName)
        {
            _name = cmdName;
        }
        public string CmdName
        {
            get { return _name; }
        }
    }
}
