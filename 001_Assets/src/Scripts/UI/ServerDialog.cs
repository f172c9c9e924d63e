/*
 * Shows a fixed list of server names as labels placed 50 units apart, from y 0 downward. The name
 * passed as the show parameter is coloured red. Clicking a label hides the dialog with that name
 * as the result.
 */
using UnityEngine;

public class ServerDialog : UiDialog
{
    public ServerDialogAccessor Accessor;

    private readonly string[] _servers =
    {
        "Localhost",
        "Hot",
        "Daily",
        "Alpha",
        "Beta",
        "Public",
        "Local.8",
        "Local.26",
        "Local.45",
        "Local.46"
    };
	
	public override void OnShow(object param)
    {
        var selectedServer = (string) param;

        Utility.DestroyChildAll(Accessor.ServerList);

        var y = 0f;
        foreach (var server in _servers)
        {
            var serverItem = NGUITools.AddChild(Accessor.ServerList, Accessor.ServerItem.gameObject);

            var accessor = serverItem.GetComponent<UILabel>();
            accessor.text = server;

            // This is plain string equality, so a null or unlisted parameter leaves every label
            // uncoloured.
            if (server == selectedServer) accessor.color = Color.red;
            Utility.SetLocalPositionY(serverItem.transform, y);
            
            Utility.BindOnClick(serverItem, OnItemClick, server);
            
            serverItem.SetActive(true);
            
            y -= 50;
        }
        
        // The scroll view is reset after rebuilding, so the view begins at the start of the new
        // list.
        Accessor.ServerList.GetComponent<UIScrollView>().ResetPosition();
    }

	public void OnItemClick(GameObject sender)
	{
		Hide(Utility.GetBoundParameter<string>(sender));
	}
}
