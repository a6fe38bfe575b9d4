/*
 * String constants kept in one place for the library: resource keys that name the button styles,
 * and an exception message for an attached property used off a TextBlock.
 */
namespace UILib
{
    internal static class Resources
    {
        /// <summary>
        /// Resource keys of the button styles.
        /// </summary>
        public const string primaryButton = "PrimaryButton";
        public const string secondaryButton = "SecondaryButton";
        public const string cancelButton = "CancelButton";
        public const string outLineButton = "OutlineButton";

        public const string InvalidOperation_AttachedOnlyToTextBlock = "This attached property can only be used on a TextBlock.";
    }
}
