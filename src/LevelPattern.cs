/*
 * A pattern subtype that carries a Type field and reports the two block type names it uses.
 */
using UnityEngine;

public class LevelPattern : NoPattern {
    public enum Type {
        kNormal,
        kStart,
        kDebug,
    }

    public Type mType;

    public override string[] GetTypeNames() {
        return new string[] {
            "BlockStart",
            "Block",
        };
    }
}
