/// <summary>
/// A dialog that overrides the back-button handler with an empty body, so that click does nothing.
/// </summary>
public class PermissionDialog : UiDialog
{
    public override void OnBackButtonClick() {
    }
}
