/*
 * Joins strings into one list-style string, with an optional opening and closing character and a
 * separator that a single append can override. Text is appended into a StringBuilder that is
 * created only when the first non-empty item arrives. ToString closes the list, after which Append
 * throws.
 */
using System.Collections.Generic;
using System.Text;

public class ListStringBuilder {

    private StringBuilder builder;
    private char openingChar;
    private char closingChar;
    private string separator;
    private bool closed;
    private bool withEnclosingChars;

    /// <summary>
    /// Separator-only form: items are joined without enclosing characters.
    /// </summary>
    public ListStringBuilder(string sep = ", ") {
        this.withEnclosingChars = false;
        this.separator = sep;
    }

    public ListStringBuilder(char openingChar, char closingChar, string sep = ", ") {
        this.withEnclosingChars = true;
        this.openingChar = openingChar;
        this.closingChar = closingChar;
        this.separator = sep;
    }

    public ListStringBuilder(List<string> list, string sep = ", ") {
        this.withEnclosingChars = false;
        this.separator = sep;
        // Items are appended with the regular separator, and empty strings among them are skipped.
        this.Append(list);
    }

    public ListStringBuilder(List<string> list, char openingChar, char closingChar, string sep = ", ") {
        this.withEnclosingChars = true;
        this.openingChar = openingChar;
        this.closingChar = closingChar;
        this.separator = sep;
        this.Append(list);
    }

    public void Append(List<string> list, string sepOverride = null) {
        if (ListUtil.isNotEmpty(list)) {
            int count = list.Count;
            for(int i = 0; i < count; i++) {
                this.Append(list[i]);
            }
        }
    }
    public void Append(string str, string sepOverride = null) {
        // Once Close or ToString has run, any further Append throws ArgumentException.
        if (this.closed) {
            throw new System.ArgumentException("Cannot add element to closed ListString");
        }
        // Empty items add neither text nor a separator, so appending "a", "", "b" gives "a, b".
        if (str.isNullOrEmpty()) {
            return;
        }
        // The builder is created on the first non-empty item, which is also when the opening
        // character is written. An empty list therefore stays completely empty.
        if (this.builder == null) {
            this.builder = new StringBuilder();
            if (withEnclosingChars) {
                this.builder.Append(openingChar);
            }
        } else {
            // The override applies only to the separator placed before this one item, and the
            // first item never gets one.
            if (sepOverride != null) {
                this.builder.Append(sepOverride);
            } else {
                this.builder.Append(separator);
            }
        }
        this.builder.Append(str);
    }

    public void Close() {
        this.closed = true;
    }

    public override string ToString() {
        if (!this.closed) {
            this.Close();
        }
        // With nothing appended, the result is "" even when enclosing characters are set.
        if (this.builder == null) {
            return string.Empty;
        }
        if (withEnclosingChars) {
            // The closing character is appended into the builder itself. For example, '[' and ']'
            // with "; " around "a" and "b" gives "[a; b]".
            this.builder.Append(closingChar);
        }
        return this.builder.ToString();
    }
}//class
