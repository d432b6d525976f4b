/*
 * Adds row-state events, an empty-grid table, posted-checkbox tracking, cell highlighting and
 * group heading rows to a GridView. During Init on a postback, the posted form keys that name this
 * grid's checkboxes are collected. CreateChildControls then builds the rows through the base class
 * and swaps in a hand-built table when there are no rows and ShowWhenEmpty is set. It then
 * re-ticks the collected checkboxes into CheckedRows and, on binding passes with GroupColumns set,
 * inserts a heading row before each run of equal group values. Settings, highlights and headings
 * live in ViewState, while _rowvalues and _needToDataBind only last for one request. Render writes
 * the substituted table whenever the grid is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace QuariRio
{
    /// <summary>
    /// The extra events, empty-grid output, checkbox state and grouping all come from the lifecycle
    /// overrides below; these attributes only shape designer and toolbox markup.
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:ExtendedGridView runat=server></{0}:ExtendedGridView>")
    ]
    public class ExtendedGridView : GridView
    {
        /// <summary>
        /// Raised after the base RowDataBound handlers, for data rows without the Edit flag; a row
        /// gets this event or RowDataBound_Edit, never both.
        /// </summary>
        public event GridViewRowEventHandler RowDataBound_ReadOnly;
        public event GridViewRowEventHandler RowDataBound_Edit;
        /// <summary>
        /// Subscribers get EventArgs.Empty and must read Rows, CheckedRows or FooterRow themselves.
        /// </summary>
        public event EventHandler RowsCreated;
        /// <summary>
        /// Raised from OnRowCreated for the base footer, and raised directly for the hand-built
        /// empty-grid footer, which never passes through OnRowCreated.
        /// </summary>
        public event GridViewRowEventHandler RowCreated_Footer;
        public event GridViewRowEventHandler RowCreated_Edit;

        /// <summary>
        /// Footer of the hand-built empty-grid table; FooterRow falls back to it when the base
        /// class has no footer.
        /// </summary>
        private GridViewRow _footerRow;

        protected override void OnDataBound( EventArgs e )
        {
            base.OnDataBound( e );
        }

        /// <summary>
        /// Reapplies highlights recorded in ViewState whenever rows are rebuilt, so highlights
        /// survive postbacks without the caller setting them again.
        /// </summary>
        protected override void OnRowCreated( GridViewRowEventArgs e )
        {
            base.OnRowCreated( e );
            // A row can match several recorded entries, one for each highlighted column.
            foreach ( GridViewCell gvc in HighlightedCells )
            {
                if ( gvc.RowIndex == e.Row.RowIndex )
                {
                    HighlightCell( e.Row, gvc.ColIndex );
                }
            }
            if ( e.Row.RowType == DataControlRowType.Footer && this.ShowFooter )
            {
                if ( RowCreated_Footer != null )
                {
                    RowCreated_Footer( this, e );
                }
            }
            if ( IsRowInEditMode( e.Row ) )
            {
                if ( RowCreated_Edit != null )
                {
                    RowCreated_Edit( this, e );
                }
            }
        }

        /// <summary>
        /// Linear scan that compares the string form of each key's Value, so an int key 42 matches
        /// "42"; returns the first match or null. It relies on DataKeys[i] and Rows[i] describing
        /// the same row on the current page.
        /// </summary>
        public GridViewRow RowFromDataKey( string DataKey )
        {
            GridViewRow rowFromDK = null;
            for ( int i = 0; i < this.DataKeys.Count; i++ )
            {
                if ( Convert.ToString( this.DataKeys[i].Value ) == DataKey )
                {
                    rowFromDK = Rows[i];
                    break;
                }
            }
            return rowFromDK;
        }

        /// <summary>
        /// Edit is a flag value, so a row counts as in edit mode whether or not it is also
        /// alternating, selected or inserting.
        /// </summary>
        private bool IsRowInEditMode( GridViewRow gvr )
        {
            if ( gvr.RowType == DataControlRowType.DataRow )
            {
                if ( ( gvr.RowState & DataControlRowState.Edit ) == DataControlRowState.Edit )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any data row not in edit mode counts as read-only, including selected rows.
        /// </summary>
        private bool IsRowInReadMode( GridViewRow gvr )
        {
            if ( gvr.RowType != DataControlRowType.DataRow || IsRowInEditMode( gvr ) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The base call comes first, so ordinary RowDataBound handlers run before the
        /// state-specific events.
        /// </summary>
        protected override void OnRowDataBound( GridViewRowEventArgs e )
        {
            base.OnRowDataBound( e );
            if ( e.Row != null )
            {
                if ( IsRowInReadMode( e.Row ) )
                {
                    if ( RowDataBound_ReadOnly != null )
                    {
                        RowDataBound_ReadOnly( this, e );
                    }
                }
                if ( IsRowInEditMode( e.Row ) )
                {
                    if ( RowDataBound_Edit != null )
                    {
                        RowDataBound_Edit( this, e );
                    }
                }
            }
        }

        /// <summary>
        /// Row indexes of ticked checkboxes; the getter stores an empty list on first read, so
        /// callers can add to it directly, and CreateChildControls rebuilds it on each child
        /// creation.
        /// </summary>
        public System.Collections.Generic.List<int> CheckedRows
        {
            get
            {
                if ( this.ViewState[ "CheckedRows" ] == null )
                    this.ViewState[ "CheckedRows" ] = new System.Collections.Generic.List<int>();
                return (System.Collections.Generic.List<int> )this.ViewState[ "CheckedRows" ];
            }
            set
            {
                this.ViewState[ "CheckedRows" ] = value;
            }
        }

        /// <summary>
        /// Posted form keys naming this grid's checkboxes, gathered during Init on postback; it
        /// stays null on a first request, and CreateChildControls ticks nothing when it is null.
        /// </summary>
        private System.Collections.Generic.List<string> _CheckedRowsClientIds = null;

        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );
            {
                // Init runs before view state loads, so CheckboxId here is only the value set in
                // markup or by earlier code; an empty id skips collection entirely.
                if ( CheckboxId != string.Empty && this.Page.IsPostBack )
                {

                    _CheckedRowsClientIds = new System.Collections.Generic.List<string>();

                    // Form keys are name attributes with '$' separators, while ClientID uses '_'.
                    // A ClientID of "ctl00_gvItems" therefore becomes "ctl00$gvItems", which
                    // matches a key like "ctl00$gvItems$ctl02$chkSel"; unticked checkboxes post no
                    // key at all.
                    var dataFromPost = System.Web.HttpContext.Current.Request.Form;

                    foreach ( var item in dataFromPost )
                    {
                        var postItem = item as string;
                        // The two substrings are tested independently, so a key only has to
                        // contain both somewhere.
                        if ( postItem != null && postItem.Contains( this.ClientID.Replace( "_", "$" ) ) &&
                            postItem.Contains( CheckboxId ) )
                        {

                            _CheckedRowsClientIds.Add( postItem );
                        }
                    }
                }
            }

            // Grouping rows are inserted only on a binding pass, so with grouping active a rebind
            // is requested rather than rebuilding plain rows from view state.
            if ( GroupColumns.Length > 0 )
            {
                this.RequiresDataBinding = true;
            }
        }

        /// <summary>
        /// _needToDataBind starts true and is cleared by each binding pass, so a rebind is
        /// requested here only if none has happened yet this request; it is set before the base
        /// call, which carries out pending bindings.
        /// </summary>
        protected override void OnPreRender( EventArgs e )
        {
            if ( GroupColumns.Length > 0 )
            {
                if ( _needToDataBind )
                {
                    this.RequiresDataBinding = true;
                }
            }
            base.OnPreRender( e );
        }

        /// <summary>
        /// dataBinding is true when rows come from live data during DataBind, and false when they
        /// are rebuilt from view state on postback.
        /// </summary>
        protected override int CreateChildControls( System.Collections.IEnumerable dataSource, bool dataBinding )
        {
            if ( dataBinding )
            {
                // A new binding pass discards row values captured earlier so that they are read
                // again from the freshly bound rows.
                _needToDataBind = false;
                _rowvalues = null;
            }

            // Grouping columns must be visible while rows are built so ExtractRowValues can read
            // their values; they are hidden again once their values are read.
            if ( _rowvalues == null && GroupColumns.Length > 0 )
            {
                foreach ( DataControlField dcf in this.Columns )
                {
                    foreach ( string s in this.GroupColumns )
                    {
                        if ( s == dcf.SortExpression
                            || s == dcf.HeaderText || s == dcf.FooterText )
                        {
                            dcf.Visible = true;
                        }
                    }
                }
            }

            // Number of rows the base class created; zero triggers the empty-grid table below.
            int c = base.CreateChildControls( dataSource, dataBinding );
            if ( c == 0 && this.ShowWhenEmpty )
            {
                Table t = new Table();
                // The replacement table takes the grid's ID so it stands in its place.
                t.ID = this.ID;

                // Copies of the visible fields only: this table is rendered as built, with no later
                // pass that hides the cells of hidden columns.
                DataControlField[] dcf1 = this.Columns.CloneFields().Cast<DataControlField>().Where( f => f.Visible ).ToArray();

                if ( this.ShowHeader )
                {
                    // Clearing SortExpression on the cloned fields stops the header from rendering
                    // sort links; the grid's own Columns keep theirs.
                    foreach ( DataControlField dcf in dcf1 )
                        dcf.SortExpression = "";

                    // Indexes are -1 because header and footer rows have no data item.
                    GridViewRow headerRow = base.CreateRow( -1, -1, DataControlRowType.Header, DataControlRowState.Normal );
                    this.InitializeRow( headerRow, dcf1 );
                    t.Rows.Add( headerRow );
                }

                if ( this.ShowEmptyRowWithFooter || !this.ShowFooter )
                {
                    // An empty-data row is shown unless a footer is shown and
                    // ShowEmptyRowWithFooter is false. Its cell spans the visible columns.
                    GridViewRow emptyRow = new GridViewRow( -1, -1, DataControlRowType.EmptyDataRow, DataControlRowState.Normal );
                    TableCell cell = new TableCell();
                    // GetVisibleColumnCount counts only the grid's Columns collection, so the span
                    // covers declared visible fields.
                    cell.ColumnSpan = GetVisibleColumnCount();
                    cell.Width = Unit.Percentage( 100.0 );
                    // Both EmptyDataText and EmptyDataTemplate can appear in the same cell, with
                    // the text first.
                    if ( !string.IsNullOrEmpty( this.EmptyDataText ) )
                        cell.Controls.Add( new LiteralControl( this.EmptyDataText ) );
                    if ( this.EmptyDataTemplate != null )
                        this.EmptyDataTemplate.InstantiateIn( cell );
                    emptyRow.Cells.Add( cell );

                    t.Rows.Add( emptyRow );
                }

                if ( this.ShowFooter )
                {
                    // CreateRow only constructs the row, so the footer event is raised by hand
                    // just below.
                    _footerRow = base.CreateRow( -1, -1, DataControlRowType.Footer, DataControlRowState.Normal );
                    this.InitializeRow( _footerRow, dcf1 );
                    t.Rows.Add( _footerRow );
                    GridViewRowEventArgs gvrea = new GridViewRowEventArgs( _footerRow );
                    if ( RowCreated_Footer != null )
                    {
                        RowCreated_Footer( this, gvrea );
                    }
                }
                // Clearing Controls drops the base table, so the hand-built table becomes the
                // grid's only child for Render to write.
                this.Controls.Clear();
                this.Controls.Add( t );
            }


            // CheckedRows is rebuilt from scratch on every child creation; a box counts as ticked
            // only when a posted key contains that row's name-form ClientID. A row matched by
            // several keys is added once.
            this.CheckedRows.Clear();
            if ( CheckboxId != null && _CheckedRowsClientIds != null )
                foreach ( GridViewRow gvr in this.Rows )
                    foreach ( string s in _CheckedRowsClientIds )
                        if ( s.Contains( gvr.ClientID.Replace( "_", "$" ) ) )
                        {
                            // FindControl looks inside the row's naming container; if a control
                            // with this id is not a CheckBox, the cast throws.
                            CheckBox cb = (CheckBox)gvr.FindControl( this.CheckboxId );
                            if ( cb != null )
                            {
                                cb.Checked = true;
                                CheckedRows.Add( gvr.RowIndex );
                                // Stops after the first matching key, so each row index is added
                                // at most once.
                                break;
                            }
                        }


            if ( GroupColumns.Length > 0 && dataBinding )
            {
                // Row values are captured once per binding pass, from the rows that it bound.
                if ( _rowvalues == null )
                {
                    _rowvalues = new System.Collections.Generic.Dictionary<int, System.Collections.Specialized.OrderedDictionary>();
                    foreach ( GridViewRow gvr in this.Rows )
                    {
                        System.Collections.Specialized.OrderedDictionary dic = new System.Collections.Specialized.OrderedDictionary();
                        // With both flags true, read-only and key fields are included too; entries
                        // are keyed by bound field name, so GroupColumns entries must match those
                        // names to supply values.
                        this.ExtractRowValues( dic, gvr, true, true );
                        _rowvalues.Add( gvr.RowIndex, dic );
                    }
                }

                // Hides the grouping columns again now that their values are read, so the heading
                // rows span only the columns that render.
                foreach ( DataControlField dcf in this.Columns )
                {
                    foreach ( string s in this.GroupColumns )
                    {
                        if ( s == dcf.SortExpression
                            || s == dcf.HeaderText || s == dcf.FooterText )
                        {
                            dcf.Visible = false;
                        }
                    }
                }

                // Headings are rebuilt on each binding pass so stale entries from earlier pages or
                // sorts do not remain.
                this.GroupHeadings.Clear();

                // RowIndex of the first data row in the current group; it stays null until the
                // first heading is made.
                int? groupFirstRowIndex = null;

                // Starts empty, so the first row gets a heading unless it has no group values. If
                // no GroupColumns key is found, both lists are empty and compare equal, and no
                // heading is made.
                System.Collections.Generic.List<string> ocurrgrouping = new System.Collections.Generic.List<string>();

                foreach ( GridViewRow gvr1 in this.Rows )
                {

                    System.Collections.Specialized.OrderedDictionary values = _rowvalues[ gvr1.RowIndex ];

                    System.Collections.Generic.List<string> ncurrvals = new System.Collections.Generic.List<string>();

                    foreach ( string sg in GroupColumns )
                    {
                        foreach ( System.Collections.DictionaryEntry o in values )
                        {
                            if ( sg == (string)o.Key )
                            {
                                // The value is cast to string, so grouped fields must hold
                                // strings; a null value is kept as null.
                                ncurrvals.Add( (string)o.Value );
                            }
                        }
                    }

                    // With GroupColumns {"Region"} and rows North, North, South, headings are
                    // inserted before rows 0 and 2.
                    if ( !this.ValuesEqual( ncurrvals, ocurrgrouping ) )
                    {
                        groupFirstRowIndex = this.CreateNewGroupingRow( ncurrvals, gvr1 );
                        // The current values are copied into a new list, so the next comparison
                        // uses the values of this group.
                        ocurrgrouping = new System.Collections.Generic.List<string>();
                        foreach ( string s1 in ncurrvals )
                        {
                            ocurrgrouping.Add( s1 );
                        }
                    }

                    if ( CheckboxId != string.Empty )
                    {

                        CheckBox cb = (CheckBox)gvr1.FindControl( this.CheckboxId );
                        if ( cb != null )
                        {
                            // Renames each checkbox by the first row of its group: with CheckboxId
                            // "chkSel", rows 0–2 of a group starting at 0 become "chkSel0". This
                            // is the same string the group's all/none links pass to script; while
                            // no group exists yet, a null index yields an unchanged id.
                            cb.ID = CheckboxId + groupFirstRowIndex.ToString();
                        }
                    }

                }
            }
            if ( this.RowsCreated != null )
            {
                // Raised after every child creation, including empty and grouped cases.
                RowsCreated( this, EventArgs.Empty );
            }
            return c;
        }

        /// <summary>
        /// Mono's GridView renders only the table that it built itself, so the hand-built
        /// empty-grid table that replaced it in Controls is rendered here instead.
        /// </summary>
        protected override void Render( HtmlTextWriter writer )
        {
            // An empty grid shown through ShowWhenEmpty has the hand-built table as its child, so
            // it is rendered through the children instead of the base class.
            if ( this.Rows.Count == 0 && this.ShowWhenEmpty )
            {
                this.RenderChildren( writer );
            }
            else
            {
                base.Render( writer );
            }
        }

        /// <summary>
        /// The base footer wins when the base class built one; otherwise the empty-grid footer is
        /// returned, which may be null.
        /// </summary>
        public override GridViewRow FooterRow
        {
            get
            {
                if ( base.FooterRow != null )
                {
                    return base.FooterRow;
                }
                else
                {
                    return _footerRow;
                }
            }
        }

        /// <summary>
        /// Inserts a heading row above gvr and records its text; it returns gvr's data RowIndex,
        /// not the heading's, so checkbox ids key on the group's first data row.
        /// </summary>
        private int CreateNewGroupingRow( System.Collections.Generic.List<string> currentValues, GridViewRow gvr )
        {
            GridViewRow newRow = AddRow( gvr );
            if ( CheckboxId != string.Empty && this.ShowAllNoneLinks )
            {
                // With the all/none links the heading spans all visible columns but one, leaving a
                // last cell for the all/none links.
                newRow.Cells[ 0 ].ColumnSpan = GetVisibleColumnCount() - 1;
                TableCell tc = new TableCell();
                tc.Font.Bold = true;
                tc.Style[ "border-bottom" ] = "solid 1px black";
                tc.Text = " ";
                Panel pnl = new Panel();
                pnl.ID = "pnlGroup" + gvr.RowIndex.ToString();
                pnl.CssClass = "allnonegroupclass";
                pnl.Style.Value = "text-align: center;";
                LinkButton lnkAll = new LinkButton();
                lnkAll.ID = "lnkAll" + gvr.RowIndex.ToString();
                // Returning false stops the LinkButton postback; the script functions named here
                // are expected to exist on the page.
                lnkAll.OnClientClick = string.Format( @"javascript:CheckAll('{0}{1}');return false;",
                                                      CheckboxId, gvr.RowIndex );
                lnkAll.Text = "(all";
                lnkAll.CssClass = "linkstyle";
                pnl.Controls.Add( lnkAll );
                System.Web.UI.HtmlControls.HtmlGenericControl hgc = new HtmlGenericControl();
                hgc.InnerText = " / ";
                pnl.Controls.Add( hgc );
                LinkButton lnkNone = new LinkButton();
                lnkNone.ID = "lnkNone" + gvr.RowIndex.ToString();
                lnkNone.OnClientClick = string.Format( @"javascript:checkNone('{0}{1}');return false;",
                                                       CheckboxId, gvr.RowIndex );
                lnkNone.Text = "none)";
                lnkNone.CssClass = "linkstyle";
                pnl.Controls.Add( lnkNone );
                tc.Controls.Add( pnl );
                newRow.Cells.Add( tc );
            }
            // A non-breaking space is put in front of the label to indent the heading text.
            newRow.Cells[ 0 ].Controls.Add( new LiteralControl( "&nbsp;" ) );
            Label lbl = new Label();
            lbl.Text = this.HeadingFromValues( currentValues );
            lbl.Font.Bold = true;
            newRow.Cells[ 0 ].Controls.Add( lbl );
            newRow.Cells[ 0 ].Style[ "border-bottom" ] = "solid 1px black";
            // The key is the heading's table position from AddRow, which counts the header row and
            // earlier headings, not a data row index.
            this.GroupHeadings.Add( newRow.RowIndex, lbl.Text );
            return gvr.RowIndex;
        }

        private System.Collections.Generic.Dictionary<int, string> GroupHeadings
        {
            get
            {
                if ( this.ViewState[ "GroupHeadings" ] == null )
                    this.ViewState[ "GroupHeadings" ] = new System.Collections.Generic.Dictionary<int, string>();
                return (System.Collections.Generic.Dictionary<int, string> )this.ViewState[ "GroupHeadings" ];
            }
            set
            {
                this.ViewState[ "GroupHeadings" ] = value;
            }
        }

        /// <summary>
        /// Joins the values with " - ": {"North","Retail"} gives "North - Retail". Because the
        /// separator is skipped while txt is still empty, {"", "Retail"} gives just "Retail".
        /// </summary>
        private string HeadingFromValues( System.Collections.Generic.List<string> currentValues )
        {
            string txt = "";
            foreach ( string s in currentValues )
            {
                if ( txt == "" )
                {
                    txt = s;
                }
                else
                {
                    txt = txt + " - " + s;
                }
            }
            return txt;
        }

        /// <summary>
        /// Comparison uses string !=, which is ordinal and case sensitive, and treats two nulls as
        /// equal.
        /// </summary>
        private bool ValuesEqual( System.Collections.Generic.List<string> currentValues, System.Collections.Generic.List<string> currentlyGroupingBy )
        {
            // Values are compared position by position, in GroupColumns order.
            if ( currentValues.Count != currentlyGroupingBy.Count )
            {
                return false;
            }
            for ( int i = 0; i < currentValues.Count; i++ )
            {
                if ( currentValues[ i ] != currentlyGroupingBy[ i ] )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts a one-cell row into the grid's table directly before beforeRow and returns it;
        /// the new row is not added to Rows, so row loops and CheckedRows never see headings.
        /// </summary>
        private GridViewRow AddRow( GridViewRow beforeRow )
        {
            // Grouping columns are hidden before this runs, so the span covers only the columns
            // that render.
            int colCount = GetVisibleColumnCount();
            Table t = (Table)this.Controls[ 0 ];
            int rowIndex = t.Rows.GetRowIndex( beforeRow );
            GridViewRow gvr = new GridViewRow( rowIndex, rowIndex, DataControlRowType.DataRow, DataControlRowState.Normal );
            gvr.Cells.Add( new TableCell() );
            // A single visible column needs no span.
            if ( colCount > 1 )
            {
                gvr.Cells[ 0 ].ColumnSpan = colCount;
            }
            t.Controls.AddAt( rowIndex, gvr );
            return gvr;
        }

        private int GetVisibleColumnCount()
        {
            int vcc = 0;
            for ( int i = 0; i < this.Columns.Count; i++ )
            {
                if ( this.Columns[ i ].Visible )
                {
                    vcc++;
                }
            }
            return vcc;
        }

        /// <summary>
        /// Defaults to false; the default is written to ViewState on the first read.
        /// </summary>
        [System.ComponentModel.Category("Behaviour")]
        [Bindable( BindableSupport.No )]
        [Themeable( true )]
        public bool ShowWhenEmpty
        {
            get
            {
                if ( this.ViewState[ "ShowWhenEmpty" ] == null )
                    this.ViewState[ "ShowWhenEmpty" ] = false;
                return (bool )this.ViewState[ "ShowWhenEmpty" ];
            }
            set
            {
                this.ViewState[ "ShowWhenEmpty" ] = value;
            }
        }

        /// <summary>
        /// Defaults to true, so the empty-data row appears above a footer unless this is turned
        /// off.
        /// </summary>
        [System.ComponentModel.Category("Behaviour")]
        [Bindable( BindableSupport.No )]
        [Themeable( true )]
        public bool ShowEmptyRowWithFooter
        {
            get
            {
                if ( this.ViewState[ "ShowEmptyRowWithFooter" ] == null )
                    this.ViewState[ "ShowEmptyRowWithFooter" ] = true;
                return (bool )this.ViewState[ "ShowEmptyRowWithFooter" ];
            }
            set
            {
                this.ViewState[ "ShowEmptyRowWithFooter" ] = value;
            }
        }

        /// <summary>
        /// Marked serializable because instances are kept in a ViewState list.
        /// </summary>
        [Serializable()]
        private class GroupingColumn
        {
            public GroupingColumn( string ColumnName, string SortExpression )
            {
                this.ColumnName = ColumnName;
                this.SortExpression = SortExpression;
            }

            private string columnName;
            public string ColumnName
            {
                get
                {
                    return columnName;
                }
                set
                {
                    columnName = value;
                }
            }
            private string sortExpression;
            public string SortExpression
            {
                get
                {
                    return sortExpression;
                }
                set
                {
                    sortExpression = value;
                }
            }
        }



        /// <summary>
        /// Kept in step with GroupColumns by Group and RemoveGrouping; the grouping pass in
        /// CreateChildControls reads GroupColumns only.
        /// </summary>
        private System.Collections.Generic.List<GroupingColumn> GroupingColumns
        {
            get
            {
                if ( this.ViewState[ "GroupingColumns" ] == null )
                    this.ViewState[ "GroupingColumns" ] = new System.Collections.Generic.List<GroupingColumn>();
                return (System.Collections.Generic.List<GroupingColumn> )this.ViewState[ "GroupingColumns" ];
            }
            set
            {
                this.ViewState[ "GroupingColumns" ] = value;
            }
        }

        /// <summary>
        /// Per-request list that is not kept in view state; RegisterHiddenColumns stores the
        /// caller's list itself, so later changes by the caller show through.
        /// </summary>
        private System.Collections.Generic.List<string> _hiddenColumns;

        public void RegisterHiddenColumns( System.Collections.Generic.List<string> ColumnNames )
        {
            _hiddenColumns = ColumnNames;
        }

        /// <summary>
        /// Creates the list on the first call, so it can follow or replace RegisterHiddenColumns.
        /// </summary>
        public void RegisterHiddenColumn( string ColumnName )
        {
            if ( _hiddenColumns == null )
            {
                _hiddenColumns = new System.Collections.Generic.List<string>();
            }
            _hiddenColumns.Add( ColumnName );
        }

        class GroupRow
        {
            public GroupRow()
            {
            }
        }
        /// <summary>
        /// Defaults to an empty string stored in ViewState.
        /// </summary>
        [Themeable( false )]
        [Bindable( BindableSupport.No )]
        [System.ComponentModel.Category("Behaviour")]
        public string DefaultSort
        {
            get
            {
                if ( this.ViewState[ "DefaultSort" ] == null )
                    this.ViewState[ "DefaultSort" ] = "";
                return (string )this.ViewState[ "DefaultSort" ];
            }
            set
            {
                this.ViewState[ "DefaultSort" ] = value;
            }
        }

        /// <summary>
        /// Records the cell once in ViewState and styles it at once if rows already exist;
        /// otherwise OnRowCreated styles it when rows are built. RowIndex indexes Rows on the
        /// current page, and ColumnIndex counts row cells.
        /// </summary>
        public void HighlightCell( int ColumnIndex, int RowIndex )
        {
            GridViewCell gvc = new GridViewCell();
            gvc.ColIndex = ColumnIndex;
            gvc.RowIndex = RowIndex;
            bool alreadyHighlighted = false;
            foreach ( GridViewCell cell in HighlightedCells )
            {
                if ( cell.ColIndex == ColumnIndex && cell.RowIndex == RowIndex )
                {
                    alreadyHighlighted = true;
                    break;
                }
            }
            if ( !alreadyHighlighted )
            {
                HighlightedCells.Add( gvc );
            }
            if ( this.ChildControlsCreated )
            {
                GridViewRow gvr = this.Rows[ RowIndex ];
                HighlightCell( gvr, ColumnIndex );
            }
        }

        private void HighlightCell( GridViewRow gvr, int ColumnIndex )
        {
            // The cast expects a field cell; the class is replaced rather than appended, so any
            // earlier CssClass is lost.
            DataControlFieldCell dcfc = (DataControlFieldCell)gvr.Cells[ ColumnIndex ];
            dcfc.CssClass = "gridrowselected";
        }

        private System.Collections.Generic.List<GridViewCell> HighlightedCells
        {
            get
            {
                if ( this.ViewState[ "HighlightedCells" ] == null )
                    this.ViewState[ "HighlightedCells" ] = new System.Collections.Generic.List<GridViewCell>();
                return (System.Collections.Generic.List<GridViewCell> )this.ViewState[ "HighlightedCells" ];
            }
            set
            {
                this.ViewState[ "HighlightedCells" ] = value;
            }
        }

        private void UnhighlightCell( GridViewRow gvr, int ColumnIndex )
        {
            // Clears the style and drops the matching record; breaking right after Remove avoids
            // going on through the changed list.
            DataControlFieldCell dcfc = (DataControlFieldCell)gvr.Cells[ ColumnIndex ];
            dcfc.CssClass = null;
            foreach ( GridViewCell cell in HighlightedCells )
            {
                if ( cell.ColIndex == ColumnIndex && cell.RowIndex == gvr.RowIndex )
                {
                    HighlightedCells.Remove( cell );
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the recorded list and clears the CssClass of every cell in the current rows.
        /// </summary>
        public void UnhighlightAllCells()
        {
            HighlightedCells = new System.Collections.Generic.List<GridViewCell>();
            if ( this.ChildControlsCreated )
            {
                foreach ( GridViewRow gvr in this.Rows )
                {
                    foreach ( DataControlFieldCell dcfc in gvr.Cells )
                    {
                        dcfc.CssClass = null;
                    }
                }
            }
        }

        /// <summary>
        /// Map kept in ViewState and created empty on first read.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> GroupDisplayValues
        {
            get
            {
                if ( this.ViewState[ "GroupDisplayValues" ] == null )
                    this.ViewState[ "GroupDisplayValues" ] = new System.Collections.Generic.Dictionary<string, string>();
                return (System.Collections.Generic.Dictionary<string, string> )this.ViewState[ "GroupDisplayValues" ];
            }
            set
            {
                this.ViewState[ "GroupDisplayValues" ] = value;
            }
        }

        /// <summary>
        /// An empty id turns off posted-checkbox collection, per-group checkbox renaming and the
        /// all/none links.
        /// </summary>
        [System.ComponentModel.Category("Behaviour")]
        [Themeable( false )]
        [Bindable( BindableSupport.No )]
        public string CheckboxId
        {
            get
            {
                if ( this.ViewState[ "CheckboxId" ] == null )
                    this.ViewState[ "CheckboxId" ] = "";
                return (string )this.ViewState[ "CheckboxId" ];
            }
            set
            {
                this.ViewState[ "CheckboxId" ] = value;
            }
        }

        /// <summary>
        /// Takes effect only together with a non-empty CheckboxId and active grouping.
        /// </summary>
        [System.ComponentModel.Category("Behaviour")]
        [Bindable( BindableSupport.No )]
        [Themeable( false )]
        public bool ShowAllNoneLinks
        {
            get
            {
                if ( this.ViewState[ "ShowAllNoneLinks" ] == null )
                    this.ViewState[ "ShowAllNoneLinks" ] = false;
                return (bool )this.ViewState[ "ShowAllNoneLinks" ];
            }
            set
            {
                this.ViewState[ "ShowAllNoneLinks" ] = value;
            }
        }

        /// <summary>
        /// StringArrayConverter lets markup give a comma-separated list. Entries are matched
        /// against SortExpression, HeaderText or FooterText to hide columns, and against bound
        /// field names to read group values.
        /// </summary>
        [System.ComponentModel.Category("Grouping")]
        [Bindable( BindableSupport.No )]
        [Themeable( false )]
        [System.ComponentModel.TypeConverter( typeof( StringArrayConverter ) )]
        public string[] GroupColumns
        {
            get
            {
                if ( this.ViewState[ "GroupColumns" ] == null )
                    this.ViewState[ "GroupColumns" ] = new string[ 0 ];
                return (string[] )this.ViewState[ "GroupColumns" ];
            }
            set
            {
                this.ViewState[ "GroupColumns" ] = value;
            }
        }

        /// <summary>
        /// Replaces any grouping with a single column. When this is called after Init, the
        /// PreRender check still requests a binding if none has happened this request.
        /// </summary>
        public void Group( string ColumnName, string SortExpression )
        {
            GroupingColumns.Clear();
            GroupingColumns.Add( new GroupingColumn( ColumnName, SortExpression ) );
            GroupColumns = new string[] { ColumnName };
        }

        public void RemoveGrouping()
        {
            GroupingColumns.Clear();
            GroupColumns = new string[ 0 ];
        }
        /// <summary>
        /// Cleared by each binding pass; OnPreRender uses it to request a rebind only when no
        /// binding has happened yet.
        /// </summary>
        bool _needToDataBind = true;

        /// <summary>
        /// Row values by RowIndex for the current binding pass; null means they have not been
        /// captured yet.
        /// </summary>
        Dictionary<int, System.Collections.Specialized.OrderedDictionary> _rowvalues = null;


    }
}
