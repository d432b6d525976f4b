<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // The grid's settings come from the query string, its rows from txtRows ("Region.Year" a row,
    // comma-separated); what the grid raises is written to the log. chkAlso gives each row a second
    // posted key that holds the CheckboxId.
    System.Text.StringBuilder events = new System.Text.StringBuilder();

    void Page_PreInit( object sender, EventArgs e )
    {
        string q = Request.Url.Query;
        if ( !IsPostBack && Request.QueryString[ "rows" ] != null )
            txtRows.Text = Request.QueryString[ "rows" ];
        grid.CheckboxId = q.Contains( "chk=1" ) ? "chk" : "";
        grid.ShowAllNoneLinks = q.Contains( "links=1" );
        grid.ShowFooter = q.Contains( "footer=1" );
        grid.ShowWhenEmpty = q.Contains( "empty=1" );
        grid.ShowEmptyRowWithFooter = !q.Contains( "emptyrow=0" );
        grid.AllowSorting = q.Contains( "sort=1" );
        if ( Request.QueryString[ "group" ] != null )
            grid.GroupColumns = Request.QueryString[ "group" ].Split( ',' );
        grid.EditIndex = Convert.ToInt32( Request.QueryString[ "edit" ] ?? "-1" );
        grid.SelectedIndex = Convert.ToInt32( Request.QueryString[ "select" ] ?? "-1" );
        grid.RowDataBound_ReadOnly += ( s, a ) => events.Append( "ReadOnly:" + a.Row.RowIndex + " " );
        grid.RowDataBound_Edit += ( s, a ) => events.Append( "Edit:" + a.Row.RowIndex + " " );
        grid.RowCreated_Edit += ( s, a ) => events.Append( "CreatedEdit:" + a.Row.RowIndex + " " );
        grid.RowCreated_Footer += ( s, a ) => events.Append( "Footer " );
        grid.RowsCreated += ( s, a ) => events.Append( "RowsCreated:" + grid.Rows.Count + ":" + ( a != null ) + " " );
        grid.Sorting += ( s, a ) => Bind( a.SortExpression );
        btnHighlight.Click += ( s, a ) => grid.HighlightCell( Convert.ToInt32( txtCell.Text.Split( ',' )[ 0 ] ), Convert.ToInt32( txtCell.Text.Split( ',' )[ 1 ] ) );
        btnUnhighlight.Click += ( s, a ) => grid.UnhighlightAllCells();
        btnGroup.Click += ( s, a ) => { grid.Group( txtGroup.Text, txtGroup.Text ); Bind( "" ); };
        btnUngroup.Click += ( s, a ) => { grid.RemoveGrouping(); Bind( "" ); };
    }

    // Grouping rebuilds its rows from bound data, so the grid is bound on every request.
    void Page_Load( object sender, EventArgs e )
    {
        Bind( "" );
    }

    void Bind( string sort )
    {
        DataTable t = new DataTable();
        t.Columns.Add( "Id", typeof( int ) );
        t.Columns.Add( "Name" );
        t.Columns.Add( "Region" );
        t.Columns.Add( "Year" );
        string[] rows = txtRows.Text.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
        for ( int i = 0; i < rows.Length; i++ )
            t.Rows.Add( i + 1, "Item" + ( i + 1 ), rows[ i ].Split( '.' )[ 0 ], rows[ i ].Split( '.' )[ 1 ] );
        t.DefaultView.Sort = sort;
        grid.DataSource = t.DefaultView;
        grid.DataBind();
    }

    void Page_PreRender( object sender, EventArgs e )
    {
        log.Text = events.ToString();
        ticked.Text = string.Join( ",", grid.CheckedRows );
        GridViewRow row = grid.RowFromDataKey( txtKey.Text );
        keyRow.Text = row == null ? "none" : row.Cells[ 2 ].Text;
    }
</script>
<html>
<body>
<form id="form1" runat="server">
    <qr:ExtendedGridView ID="grid" runat="server" AutoGenerateColumns="false" DataKeyNames="Id" EmptyDataText="No rows">
        <Columns>
            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chk" runat="server" /><asp:CheckBox ID="chkAlso" runat="server" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="Id" HeaderText="Id" SortExpression="Id" Visible="false" />
            <asp:BoundField DataField="Name" HeaderText="Name" SortExpression="Name" FooterText="Total" />
            <asp:BoundField DataField="Region" HeaderText="Region" SortExpression="Region" />
            <asp:BoundField DataField="Year" HeaderText="Year" SortExpression="Year" />
        </Columns>
    </qr:ExtendedGridView>
    <asp:TextBox ID="txtRows" runat="server" Text="North.2020,North.2021,South.2020" />
    <asp:TextBox ID="txtCell" runat="server" />
    <asp:TextBox ID="txtKey" runat="server" />
    <asp:TextBox ID="txtGroup" runat="server" />
    <asp:Button ID="btnPost" runat="server" Text="Post" />
    <asp:Button ID="btnHighlight" runat="server" Text="Highlight" />
    <asp:Button ID="btnUnhighlight" runat="server" Text="Unhighlight" />
    <asp:Button ID="btnGroup" runat="server" Text="Group" />
    <asp:Button ID="btnUngroup" runat="server" Text="Ungroup" />
    <p>Log: <asp:Label ID="log" runat="server" EnableViewState="false" /></p>
    <p>Checked: <asp:Label ID="ticked" runat="server" EnableViewState="false" /></p>
    <p>Key row: <asp:Label ID="keyRow" runat="server" EnableViewState="false" /></p>
</form>
</body>
</html>
