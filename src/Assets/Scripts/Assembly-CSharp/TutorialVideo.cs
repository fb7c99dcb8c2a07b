/*
 * Parses a tutorial video entry by reading the "path" string, but only if the base LocalizedItem
 * parse succeeds.
 */
using System.Collections.Generic;


public class TutorialVideo : LocalizedItem {
    public string Path { get; private set; }

    public override bool fromDictionary(Dictionary<string, object> dict) {
        if (!base.fromDictionary(dict))
            return false;

        Path = ParserUtil.GetString(dict, "path");

        return true;
    }
}
