/// <summary>
/// Translation keys the code names directly.
/// </summary>
public static class Strings
{
    /// <summary>
    /// Each string is spelled exactly like its field's name. Translations looks keys up by an
    /// exact, case-sensitive match against the first column of its table, so the string here must
    /// match that column character for character.
    /// </summary>
    public static readonly TranslationReference ActivityAdForPlayCount = new TranslationReference("ActivityAdForPlayCount");
    public static readonly TranslationReference ActivityPlayCount = new TranslationReference("ActivityPlayCount");
    /// <summary>
    /// The suffix is part of the key, so the _Step, _Time and _Reward variants are separate rows,
    /// each with its own text per language.
    /// </summary>
    public static readonly TranslationReference ActivityProcessStr_Step = new TranslationReference("ActivityProcessStr_Step");
    public static readonly TranslationReference ActivityReviveContent_Step = new TranslationReference("ActivityReviveContent_Step");
    public static readonly TranslationReference ActivityReviveContent_Time = new TranslationReference("ActivityReviveContent_Time");
    /// <summary>
    /// Among these fields, ActivityReviveTitle_Dead has no matching _Dead content key.
    /// </summary>
    public static readonly TranslationReference ActivityReviveTitle_Dead = new TranslationReference("ActivityReviveTitle_Dead");
    public static readonly TranslationReference ActivityReviveTitle_Step = new TranslationReference("ActivityReviveTitle_Step");
    public static readonly TranslationReference ActivityReviveTitle_Time = new TranslationReference("ActivityReviveTitle_Time");
    public static readonly TranslationReference ActivityStartStr_Reward = new TranslationReference("ActivityStartStr_Reward");
    public static readonly TranslationReference ActivityStartStr_Step = new TranslationReference("ActivityStartStr_Step");
    public static readonly TranslationReference ActivityStartStr_Time = new TranslationReference("ActivityStartStr_Time");
    /// <summary>
    /// This is spelled as the table spells it; changing one letter here names a different key.
    /// </summary>
    public static readonly TranslationReference CharacterAmountUnlockedFormating = new TranslationReference("CharacterAmountUnlockedFormating");
    public static readonly TranslationReference LeftDays = new TranslationReference("LeftDays");
    /// <summary>
    /// This key is separate from the ActivityRevive titles above; it is its own row, not a fallback
    /// for them.
    /// </summary>
    public static readonly TranslationReference ReviveTitle = new TranslationReference("ReviveTitle");
    public static readonly TranslationReference Yodo1TextIapGiftLimitTime = new TranslationReference("Yodo1TextIapGiftLimitTime");
    public static readonly TranslationReference Yodo1TextReviveCountContent = new TranslationReference("Yodo1TextReviveCountContent");
    public static readonly TranslationReference Yodo1TextReviveTime = new TranslationReference("Yodo1TextReviveTime");
    /// <summary>
    /// The numbered variants are separate keys, and nothing here chooses between 1 and 2.
    /// </summary>
    public static readonly TranslationReference antiIndulged_Buy_1 = new TranslationReference("antiIndulged_Buy_1");
    public static readonly TranslationReference antiIndulged_Buy_2 = new TranslationReference("antiIndulged_Buy_2");
    public static readonly TranslationReference antiIndulged_Times_1 = new TranslationReference("antiIndulged_Times_1");
    public static readonly TranslationReference antiIndulged_Times_2 = new TranslationReference("antiIndulged_Times_2");
}
