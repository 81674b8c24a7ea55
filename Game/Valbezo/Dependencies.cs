/*
 * Holds two shop dependencies. One compares a saved player int with a constant parsed from an
 * expression; the other follows whether ads are shown. Both answer the virtual check with the live
 * state, so a virtual shop save does not change them.
 */
using System.Text.RegularExpressions;
using Valbezo.Game;

namespace Valbezo
{
    /// <summary>
    /// From the XML's gameplay attribute "saveKey>value" or "saveKey>=value", e.g. "playerLevelIndex>=3":
    /// satisfied when the int saved under saveKey in the player's settings (EEnvDict.Player) compares so.
    /// </summary>
    public class GameplayDependency : Dependency
    {
        public enum EOperation
        {
            E_OPERATION_INT_GREATER,
            E_OPERATION_INT_GREATER_OR_EQUAL
        }

        /// <summary>
        /// The pattern is anchored and allows spaces around the parts; "&gt;=" is tried before
        /// "&gt;", so "a&gt;=3" reads as greater-or-equal 3.
        /// </summary>
        private static readonly Regex _expression = new Regex(@"^\s*(\w+)\s*(>=|>)\s*(-?\d+)\s*$");

        public static bool IsExpressionValid(string expression)
        {
            return expression != null && _expression.IsMatch(expression);
        }

        /// <summary>
        /// The expression must pass IsExpressionValid first. Otherwise the groups are empty and
        /// int.Parse throws FormatException; a number too large for int throws OverflowException.
        /// </summary>
        public GameplayDependency(string expression)
        {
            Match match = _expression.Match(expression);
            SaveKey = match.Groups[1].Value;
            Operation = match.Groups[2].Value == ">" ? EOperation.E_OPERATION_INT_GREATER : EOperation.E_OPERATION_INT_GREATER_OR_EQUAL;
            IntCompareValue = int.Parse(match.Groups[3].Value);
        }

        public string SaveKey { get; private set; }
        public EOperation Operation { get; private set; }
        public int IntCompareValue { get; private set; }

        public override bool IsDependencySatisfied()
        {
            int savedValue;
            // The saved int is read each time the dependency is checked, so the result follows the
            // player's progress.
            UserSettings.Instance.GetStoredValue(EEnvDict.Player, SaveKey, out savedValue);
            // For example, with the expression "playerLevelIndex>3", a saved 3 fails and a saved 4
            // passes; with ">=3", a saved 3 passes.
            return Operation == EOperation.E_OPERATION_INT_GREATER ? savedValue > IntCompareValue : savedValue >= IntCompareValue;
        }

        /// <summary>
        /// The virtual save is ignored; the live value decides.
        /// </summary>
        public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave) { return IsDependencySatisfied(); }
        public override bool CheckIntegrity() { return true; }
        public override bool IsGameplayDependency { get { return true; } }
    }

    /// <summary>From &lt;Dependency adds="..."/&gt;: satisfied while ads are shown (e.g. what removes them).</summary>
    public class AddsDependency : Dependency
    {
        public override bool IsDependencySatisfied() { return Ads.IsEnable; }
        public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave) { return IsDependencySatisfied(); }
        public override bool CheckIntegrity() { return true; }
        public override bool IsGameplayDependency { get { return false; } }
    }
}
