<%@ Page Language="C#" %>
<script runat="server">
    void Page_PreRender( object sender, EventArgs e )
    {
        string picked = "";
        foreach ( ListItem item in colours.Items )
            if ( item.Selected )
                picked += item.Value + " ";
        chosen.Text = picked;
    }
</script>
<html>
<head>
    <style>.flyout { border: 1px solid gray; background: white; } .selected { font-weight: bold; }</style>
    <script>
        function logEvent( name, args ) { document.getElementById( "events" ).innerHTML += name + ":" + args.get_item().value + " "; }
        function picked( behavior, args ) { logEvent( "selected", args ); }
        function unpicked( behavior, args ) { logEvent( "deselected", args ); }
    </script>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="scripts" runat="server" />
    <asp:TextBox ID="txtColours" runat="server" />
    <asp:ListBox ID="colours" runat="server" SelectionMode="Multiple">
        <asp:ListItem Value="R">Red</asp:ListItem>
        <asp:ListItem Value="G">Green</asp:ListItem>
        <asp:ListItem Value="B">Blue</asp:ListItem>
        <asp:ListItem Value="Y">Yellow</asp:ListItem>
    </asp:ListBox>
    <asp:BulletedList ID="unavailable" runat="server">
        <asp:ListItem>Purple</asp:ListItem>
    </asp:BulletedList>
    <qr:MultiDropdownExtender ID="dropdown" runat="server" TargetControlID="txtColours" ListBoxId="colours"
        DisabledBulletedList="unavailable" DisabledItemTooltip="Out of stock" Rows="3"
        FlyoutCssClass="flyout" ItemCssClass="item" ItemSelectedCssClass="selected"
        ItemHighlightedCssClass="hover" ItemSelectedHighlightedItemCssClass="selectedhover"
        OnClientItemSelected="picked" OnClientItemDeselected="unpicked" />
    <asp:Button ID="btnPost" runat="server" Text="Post" />
    <p>Events: <span id="events"></span></p>
    <p>Chosen: <asp:Label ID="chosen" runat="server" EnableViewState="false" /></p>
</form>
</body>
</html>
