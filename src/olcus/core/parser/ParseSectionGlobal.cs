using System;
using System.Collections.Generic;
using bridenex.olcus.core;
using bridenex.olcus.core.variables;
using bridenex.support;
using bridenex.olcus.core.Variables.Planners;

namespace bridenex.olcus.core.parser
{
    /// <summary>
    /// ParsePlugin für den Abschnitt 'Global' in Entscheidungseinheiten.
    /// </summary>
    public class ParseSectionGlobal : ParseSectionPlugin
    {
        /// <summary>
        /// Keys are lower-cased names, so aliases resolve case-insensitively; a second declaration
        /// of the same name in any casing makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, Plan> globalVarAliases = null;

        /// <summary>
        /// Standardkonstruktor. Legt lediglich den Bezeichner 'Global' für den Abschnitt und die
        /// Zuordnung-Liste Aliasname - Phase fest.
        /// </summary>
        public ParseSectionGlobal() : base()
        {
            keyword = "global";

            globalVarAliases = new Dictionary<string, Plan>();
        }

        /// <summary>
        /// Parst eine Zeile aus dem Source Code und erstellt entsprechend der Direktiven
        /// eine globale Variable.
        /// Die Syntax lautet: name : typ = (wert)
        /// </summary>
        /// <param name="line">Die entsprechende Zeile des Source-Code-Parts.</param>
        public override Plan parse(string line)
        {
            // The first ':' splits name from type, so a name can never contain ':'; a missing ':'
            // is rejected outright.
            int sepPos = line.IndexOf(":");
            if (sepPos == -1)
                throw new Exception("Uninterpretable global line " + line + " syntax is: name : variabletype [ = value ]");

            // The first '=' after the ':' is taken as the value separator; one before it stays in
            // the name, which the name check then refuses.
            int valueSepPos = line.IndexOf("=", sepPos);
            if (valueSepPos == -1)
                valueSepPos = line.Length;

            string name = line.Substring(0, sepPos).Trim();
            // Without '=' the type runs to the end of the line. Example: "count : integer = 5"
            // gives name "count", type "integer", value "5".
            string type = line.Substring(sepPos + 1, valueSepPos - sepPos - 1).Trim();

            string nuValue = null;

            // nuValue stays null only when there is no '='; "x : int =" yields an empty string,
            // which is still passed to the converter.
            if (valueSepPos < line.Length)
                nuValue = line.Substring(valueSepPos + 1, line.Length - valueSepPos - 1).Trim();

            // Sicherheitsabfrage, Name gültig?
            if (!Tools.isAlphaNum(name))
                throw new Exception("'" + name + "' is not a valid alphanumeric name for a variable. (a-z,0-9)");

            // Typhandling, erkennt auch Typnamen ohne O oder große Anfangsbuchstaben...
            Type varType = determineVarType(type);
            if (varType == null)
                throw new Exception("Unknown global Variable identifier " + type);

            // OVoid is checked before the OVariable test so the user gets the specific message for
            // void.
            if (typeof(OVoid).Equals(varType))
                throw new Exception("Void my not be instanced as a Variable.");

            if (!typeof(OVariable).IsAssignableFrom(varType))
                throw new Exception("Invalid variable type " + type);

            // Erstellen der Variable.
            OVariable newVar = (OVariable) OVariable.instanceClass(varType);

            // Erstellen der Phase
            Plan newPlan = new PlanGlobal(this.prog, newVar, name);

            // Wert aus dem Da Vinci Code?
            if (nuValue != null)
            {
                // Original Wert
                OVariable value = null;

                // Überprüfung, ob der Inhalt verarbeitet werden kann.
                try
                {
                    // Any failure in conversion or assignment, such as a type mismatch in set, is
                    // reported as one invalid-value exception, and the original cause is lost.
                    value = OVariable.convertToVariable(nuValue);
                    newVar.set(value);

                    // Belegung des Default-Wertes für das Zurücksetzen von Variablen
                    newVar.setDefaultValue(value);
                } catch
                {
                    // The catch also swallows failures from setDefaultValue, so a declaration is
                    // either fully initialised or rejected.
                    throw new Exception("The value " + nuValue + " is not valid and cannot be assigned in the global section");
                }
            }
            else
            {
                // Bei Variablen, die keinen direkten Wert erhalten im Da Vinci Code ist der Default-Wert Null.
                newVar.setDefaultValue((OVariable)OVariable.instanceClass(varType));
            }

            // Eintragen der Zuordnung von Variable zu Phase.
            globalVarAliases.Add(name.ToLower(), newPlan);

            // The alias is registered only after every check has passed, so a rejected line leaves
            // no entry behind.
            return newPlan;
        }
        /// <summary>
        /// Gibt die Plan-Instanz zurück, die die Variable mit dem gegebenen Alias erzeugt hat.
        /// </summary>
        /// <param name="alias">Der zu durchsuchende Alias-Name</param>
        /// <returns>Den Plan, oder NULL, falls der Alias unbekannt ist.</returns>
        public Plan getVariableByAlias(string alias)
        {
            // alias must not be null; ToLower is called on it directly.
            if (!globalVarAliases.ContainsKey(alias.ToLower()))
                return null;

            return globalVarAliases[alias.ToLower()];
        }

        /// <summary>
        /// Gibt die Klasse eines OVariable-Typs zurück.
        /// </summary>
        /// <param name="typeName">Der zu suchende Typ namen.</param>
        public static Type getVarType(string typeName)
        {
            // The name is tried as given first, then inside the variables namespace, so a fully
            // qualified name takes precedence.
            Type tp = Type.GetType(typeName);
            // Ist das der volle Bezeichner?
            if (tp == null)
            {
                tp = Type.GetType("bridenex.olcus.core.variables." + typeName);
            }

            // When neither lookup finds a type, tp is null here; whether IsAssignableFrom(null)
            // returns false or throws decides if unknown names yield null.
            if (!typeof(OVariable).IsAssignableFrom(tp))
                return null;
            return tp;
        }

        /// <summary>
        /// Verfolgt einen Kürzel-Typ zum korrekten Namen und bergibt den Type.
        /// </summary>
        /// <param name="typeName">Der zu suchende Typenname</param>
        /// <returns>Den Typen als Class-Objekt.</returns>
        public static Type determineVarType(string typeName)
        {
            // The candidates are tried in a fixed order and the first hit wins: "O"+name, name,
            // "O"+capitalised name, then "O"+capitalised name without its first character.
            // Example: "string" fails the first two and resolves through "OString".
            Type varType = null;

            if (varType == null)
                varType = getVarType("O" + typeName);

            if (varType == null)
                varType = getVarType(typeName);

            if (varType == null)
                varType = getVarType("O" + Tools.capital(typeName));

            // The last candidate drops the first character, so a single-character name is not
            // shortened to an empty one.
            if (typeName.Length > 1)
            {
                if (varType == null)
                    varType = getVarType("O" + Tools.capital(typeName.Substring(1, typeName.Length-1)));
            }

            return varType;
        }

        /// <summary>
        /// Gibt zurück, ob ein Variablentyp gültig ist oder nicht.
        /// </summary>
        public static bool isValidVarType(string typeName)
        {
            if (determineVarType(typeName) != null)
                return true;
            return false;
        }
    }
}
