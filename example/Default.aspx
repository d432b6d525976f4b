<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // Grouping rebuilds its rows from bound data, so the grid is bound on every request.
    void Page_Load( object sender, EventArgs e )
    {
        DataTable t = new DataTable();
        t.Columns.Add( "Id", typeof( int ) );
        t.Columns.Add( "Name" );
        t.Columns.Add( "Region" );
        t.Rows.Add( 1, "Anna", "North" );
        t.Rows.Add( 2, "Ben", "North" );
        t.Rows.Add( 3, "Carla", "South" );
        t.Rows.Add( 4, "Dev", "South" );
        t.Rows.Add( 5, "Eli", "West" );
        people.DataSource = t;
        people.DataBind();
        if ( !IsPostBack )
            people.HighlightCell( 2, 0 );
    }

    void Page_PreRender( object sender, EventArgs e )
    {
        ticked.Text = "";
        foreach ( int row in people.CheckedRows )
            ticked.Text += people.Rows[ row ].Cells[ 2 ].Text + " ";
        picked.Text = "";
        foreach ( ListItem item in colours.Items )
            if ( item.Selected )
                picked.Text += item.Text + " ";
    }
</script>
<html>
<head>
    <title>QuariRio example</title>
    <style>
        .gridrowselected { background: #ffd; }
        .flyout { border: 1px solid #888; background: #fff; }
        .item { padding: 2px 6px; cursor: pointer; }
        .itemselected { padding: 2px 6px; cursor: pointer; font-weight: bold; }
        .itemhover { background: #ddf; }
        .itemselectedhover { background: #bbf; }
    </style>
    <script>
        // The grid's all/none links call these with the id that every box of the group ends with.
        function CheckAll( id ) { setBoxes( id, true ); }
        function checkNone( id ) { setBoxes( id, false ); }
        function setBoxes( id, on ) {
            var boxes = document.querySelectorAll( 'input[type=checkbox][id$="_' + id + '"]' );
            for ( var i = 0; i < boxes.length; i++ ) boxes[ i ].checked = on;
        }
    </script>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="scripts" runat="server" />
    <qr:ExtendedGridView ID="people" runat="server" AutoGenerateColumns="false" DataKeyNames="Id"
        CheckboxId="chk" ShowAllNoneLinks="true" GroupColumns="Region">
        <Columns>
            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk" runat="server" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="Id" HeaderText="Id" />
            <asp:BoundField DataField="Name" HeaderText="Name" />
            <asp:BoundField DataField="Region" HeaderText="Region" />
        </Columns>
    </qr:ExtendedGridView>
    <p>Ticked: <asp:Label ID="ticked" runat="server" EnableViewState="false" /></p>

    <p>Colours: <asp:TextBox ID="txtColours" runat="server" Width="200" /></p>
    <asp:ListBox ID="colours" runat="server" SelectionMode="Multiple">
        <asp:ListItem>Red</asp:ListItem>
        <asp:ListItem>Green</asp:ListItem>
        <asp:ListItem>Blue</asp:ListItem>
    </asp:ListBox>
    <asp:BulletedList ID="soldOut" runat="server">
        <asp:ListItem>Purple</asp:ListItem>
    </asp:BulletedList>
    <qr:MultiDropdownExtender ID="colourDropdown" runat="server" TargetControlID="txtColours"
        ListBoxId="colours" DisabledBulletedList="soldOut" DisabledItemTooltip="Sold out" Rows="5"
        FlyoutCssClass="flyout" ItemCssClass="item" ItemSelectedCssClass="itemselected"
        ItemHighlightedCssClass="itemhover" ItemSelectedHighlightedItemCssClass="itemselectedhover" />
    <p>Picked: <asp:Label ID="picked" runat="server" EnableViewState="false" /></p>

    <asp:Button ID="btnPost" runat="server" Text="Post back" />
</form>
</body>
</html>
