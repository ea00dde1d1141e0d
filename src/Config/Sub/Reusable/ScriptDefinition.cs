/*
 * Holds one action as up to four script texts plus a title and description, all starting as empty
 * strings. GetScriptEditType picks the language to edit by checking the fields in one fixed order.
 * ToString picks the text to return by a different order. Clone makes a shallow copy, which gives
 * an independent object because every field is an immutable string.
 */
using System;

namespace ARC.Config.Sub.Reusable
{
    //Stores Script based hardware information for devices supporting EZScript, Javascript or Blockly

    public class ScriptDefinition : ICloneable
    {
        /// <summary>
        /// The four languages take 0 to 3 by declaration order, and Empty is set to 99.
        /// </summary>
        public enum ScriptTypeEnum
        {
            EZScript,
            Javascript,
            Blockly,
            Python,
            Empty = 99
        }

        #region ICloneable Members

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
        
        public string Title = string.Empty;
        public string Description = string.Empty;

        public string EZScript = string.Empty;
        public string BlocklyXML = string.Empty;
        public string Javascript = string.Empty;
        public string Python = string.Empty;

        //constructors

        public ScriptDefinition() { }

        /// <summary>
        /// Any field not passed to a constructor keeps its empty-string default.
        /// </summary>
        public ScriptDefinition(string blocklyXML)
        {
            this.BlocklyXML = blocklyXML;
        }

        public ScriptDefinition(string blocklyXML, string ezScript)
        {
            this.BlocklyXML = blocklyXML;
            this.EZScript = ezScript;
        }

        public ScriptDefinition(string blocklyXML, string ezScript, string javascript)
        {
            this.BlocklyXML = blocklyXML;
            this.EZScript = ezScript;
            this.Javascript = javascript;
        }

        public ScriptDefinition(string blocklyXML, string ezScript, string javascript, string python)
        {
            this.BlocklyXML = blocklyXML;
            this.EZScript = ezScript;
            this.Javascript = javascript;
            this.Python = python;
        }

        //methods

        public void SetValues(string blocklyXML, string ezScript)
        {
            // Replaces only the Blockly and EZScript text; Javascript and Python keep whatever
            // they held.
            this.BlocklyXML = blocklyXML;
            this.EZScript = ezScript;
        }

        /// <summary>
        /// The order is Blockly, Javascript, EZScript, then Python. A definition holding both
        /// Blockly XML and EZScript reports Blockly. Text made only of spaces counts as empty
        /// because of Trim, and a field set to null makes Trim throw.
        /// </summary>
        public ScriptTypeEnum GetScriptEditType
        {
            get
            {
                //uses the first available Script option when more than one is available

                if (this.BlocklyXML.Trim() != string.Empty)
                {
                    return ScriptDefinition.ScriptTypeEnum.Blockly;
                }
                else if (this.Javascript.Trim() != string.Empty)
                {
                    return ScriptTypeEnum.Javascript;
                }
                else if (this.EZScript.Trim() != string.Empty)
                {
                    return ScriptTypeEnum.EZScript;
                }
                else if (this.Python.Trim() != string.Empty)
                {
                    return ScriptTypeEnum.Python;
                }
                else
                {
                    // Reached only when all four script fields are blank.
                    return ScriptTypeEnum.Empty;
                }
            }
        }

        public override string ToString()
        {
            // BlocklyXML, Title and Description are never returned. Javascript is tried first,
            // then EZScript. If both are blank, the Python text comes back untrimmed, even when it
            // is blank too.
            if (this.Javascript.Trim() != string.Empty)
            {
                return Javascript;
            }
            else if (this.EZScript.Trim() != string.Empty)
            {
                return EZScript;
            }
            else {
                return Python;
            }
        }
    }
}
