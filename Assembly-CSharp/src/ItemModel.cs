/// <summary>
/// A static table of colourable items. Each entry pairs a DefaultColor group with an Index from 1
/// to 5, the palette entry the item is to be painted, and an AnyColor flag. Name joins the group
/// and index into a key. Ten groups of five give fifty entries.
/// </summary>
public class ItemModel
{
    /// <summary>
    /// The array reference is readonly, but the entries have public setters, so any code can change
    /// them for the whole game. Each ItemColor is looked up by casting a ColoringColors value to an
    /// index, so GameColors.coloringColors must list colours in that enum's order. The bk entries
    /// use the black palette colour. The table is built the first time ItemModel is used and
    /// reads the palette at that moment.
    /// </summary>
    public static readonly ItemModel[] AllItems = new ItemModel[]{
        new ItemModel(){ DefaultColor = GameColors.Colors.bk, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bk], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bk, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bk], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bk, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bk], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bk, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bk], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bk, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bk], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.bl, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bl, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bl], AnyColor = true },
        new ItemModel(){ DefaultColor = GameColors.Colors.bl, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bl, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.bl, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.bl], AnyColor = true },

        new ItemModel(){ DefaultColor = GameColors.Colors.br, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.br], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.br, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.br], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.br, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.br], AnyColor = true },
        new ItemModel(){ DefaultColor = GameColors.Colors.br, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.br], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.br, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.br], AnyColor = true },

        new ItemModel(){ DefaultColor = GameColors.Colors.gr, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.gr], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.gr, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.gr], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.gr, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.gr], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.gr, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.gr], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.gr, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.gr], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.lb, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.lb], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.lb, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.lb], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.lb, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.lb], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.lb, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.lb], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.lb, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.lb], AnyColor = true },

        new ItemModel(){ DefaultColor = GameColors.Colors.or, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.or], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.or, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.or], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.or, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.or], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.or, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.or], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.or, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.or], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.pu, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.pu], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.pu, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.pu], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.pu, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.pu], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.pu, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.pu], AnyColor = true },
        new ItemModel(){ DefaultColor = GameColors.Colors.pu, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.pu], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.re, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.re], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.re, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.re], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.re, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.re], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.re, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.re], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.re, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.re], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.wh, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.wh], AnyColor = true },
        new ItemModel(){ DefaultColor = GameColors.Colors.wh, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.wh], AnyColor = true },
        new ItemModel(){ DefaultColor = GameColors.Colors.wh, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.wh], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.wh, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.wh], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.wh, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.wh], AnyColor = false },

        new ItemModel(){ DefaultColor = GameColors.Colors.yl, Index = 1, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.yl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.yl, Index = 2, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.yl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.yl, Index = 3, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.yl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.yl, Index = 4, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.yl], AnyColor = false },
        new ItemModel(){ DefaultColor = GameColors.Colors.yl, Index = 5, ItemColor=GameColors.coloringColors[(int)GameColors.ColoringColors.yl], AnyColor = false },
    };

    /// <summary>
    /// Enum values format as their member names, so DefaultColor bl with Index 2 gives "bl_2". The
    /// key stays unique only while no group repeats an Index.
    /// </summary>
    public string Name
    {
        get{ return string.Format("{0}_{1}", DefaultColor, Index); }
    }

    /// <summary>
    /// The group the item belongs to; together with Index it forms Name.
    /// </summary>
    public GameColors.Colors DefaultColor{ get; set; }

    /// <summary>
    /// Position within the group; the table uses 1 to 5.
    /// </summary>
    public int Index{ get; set; }

    /// <summary>
    /// The target palette entry, shared by all five entries of a group in the table.
    /// </summary>
    public GameColors.ColoringColor ItemColor{ get; set; }

    /// <summary>
    /// True on eight of the fifty entries: bl 2 and 5, br 3 and 5, lb 5, pu 4, and wh 1 and 2.
    /// </summary>
    public bool AnyColor{ get; set; }
}
