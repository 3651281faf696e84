using System;

namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The kind of value a DataElement holds. STRING and LONG are the names DataOperation reads
    /// for the values the DataElement constructor sets.
    /// </summary>
    public enum TypeValues { telString, telDouble, telLong, telUOM, STRING = telString, LONG = telLong };

    /// <summary>
    /// The UI of a member, set or subsection. The upper-case names are the names DataOperation's
    /// factory reads for the parsed values: a radio choice selects the members after it, a radio
    /// selection's DataType element is the predicate of its choices, and a grid's members become
    /// the columns of one table.
    /// </summary>
    public enum TypeUIs
    {
        Bitmap, CheckBox, FilePath, Label, RecipeText, RadioChoice, UtilityLoader, CopyValues, StreamsEditor, UserDefined,
        StandardStatements, Comments, Grid, RadioSelection, SubSectionMoveCopy,
        RADIOBUTTON = RadioChoice,
        INFORMATIONBOX = RadioSelection,
        LISTBOXSINGLECOLUMN = Grid,
        LISTBOXONECOLUMNADVANCED = Grid,
        LISTBOXSINGLECOLUMNADVANCED = Grid
    };

    public enum CommandEvents { createrecipe };

    public enum TextRecipeType { Operation, UnitProcedure };

    public enum RecipeIconStatus { };

    public enum Adornments { };
}
