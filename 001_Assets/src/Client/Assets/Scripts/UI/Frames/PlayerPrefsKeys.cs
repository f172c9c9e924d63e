// PlayerPrefs keys by the kind of value stored under them (the key is the member's name).
public enum PlayerPrefs_Int
{
    TeamCoplayDialogViewTypeValue,
}

public enum PlayerPrefs_String_Enum
{
    TeamCoplayDialogSortValue,
}
