// Client behaviour of MultiDropdownExtender: the target TextBox shows the texts of the ListBox's
// selected options, and a click on it opens a flyout that toggles them. The ListBox stays in the
// form, hidden, so the server reads the choice from it on postback.
Type.registerNamespace("QuariRio");

QuariRio.MultiDropdownBehavior = function (element) {
    QuariRio.MultiDropdownBehavior.initializeBase(this, [element]);
    this._flyoutCssClass = "";
    this._itemCssClass = "";
    this._itemHighlightedCssClass = "";
    this._itemSelectedCssClass = "";
    this._itemSelectedHighlightedCssClass = "";
    this._disabledTooltip = "";
    this._rows = 10;
    this._listBox = null;
    this._disabledList = null;
    this._flyout = null;
    this._clickHandler = null;
    this._documentClickHandler = null;
};

QuariRio.MultiDropdownBehavior.prototype = {
    initialize: function () {
        QuariRio.MultiDropdownBehavior.callBaseMethod(this, "initialize");
        this._listBox.style.display = "none";
        if (this._disabledList) {
            this._disabledList.style.display = "none";
        }
        this._showText();
        this._clickHandler = Function.createDelegate(this, this._open);
        this._documentClickHandler = Function.createDelegate(this, this._onDocumentClick);
        $addHandler(this.get_element(), "click", this._clickHandler);
        $addHandler(document, "click", this._documentClickHandler);
    },

    dispose: function () {
        if (this._clickHandler) {
            $removeHandler(this.get_element(), "click", this._clickHandler);
            $removeHandler(document, "click", this._documentClickHandler);
            this._clickHandler = null;
        }
        if (this._flyout) {
            this._flyout.parentNode.removeChild(this._flyout);
            this._flyout = null;
        }
        QuariRio.MultiDropdownBehavior.callBaseMethod(this, "dispose");
    },

    _showText: function () {
        var texts = [];
        for (var i = 0; i < this._listBox.options.length; i++) {
            if (this._listBox.options[i].selected) {
                texts.push(this._listBox.options[i].text);
            }
        }
        this.get_element().value = texts.join(", ");
    },

    _open: function () {
        if (!this._flyout) {
            this._flyout = document.createElement("div");
            this._flyout.className = this._flyoutCssClass;
            this._flyout.style.position = "absolute";
            this._flyout.style.overflowY = "auto";
            for (var i = 0; i < this._listBox.options.length; i++) {
                this._addItem(this._listBox.options[i], this._listBox.options[i].text);
            }
            var disabled = this._disabledList ? this._disabledList.getElementsByTagName("li") : [];
            for (var j = 0; j < disabled.length; j++) {
                this._addItem(null, disabled[j].textContent).title = this._disabledTooltip;
            }
            document.body.appendChild(this._flyout);
        }
        var element = this.get_element();
        var location = Sys.UI.DomElement.getLocation(element);
        this._flyout.style.left = location.x + "px";
        this._flyout.style.top = (location.y + element.offsetHeight) + "px";
        this._flyout.style.minWidth = element.offsetWidth + "px";
        this._flyout.style.display = "";
        // At most Rows items show at once; the others scroll.
        var items = this._flyout.childNodes;
        if (items.length > this._rows) {
            this._flyout.style.height = (items[0].offsetHeight * this._rows) + "px";
        }
    },

    _addItem: function (option, text) {
        var item = document.createElement("div");
        item.appendChild(document.createTextNode(text));
        this._flyout.appendChild(item);
        this._setItemClass(item, option, false);
        if (option) {
            var self = this;
            $addHandler(item, "mouseover", function () { self._setItemClass(item, option, true); });
            $addHandler(item, "mouseout", function () { self._setItemClass(item, option, false); });
            $addHandler(item, "click", function () { self._toggle(item, option); });
        }
        return item;
    },

    _setItemClass: function (item, option, highlighted) {
        var selected = option && option.selected;
        var highlight = selected ? this._itemSelectedHighlightedCssClass : this._itemHighlightedCssClass;
        item.className = this._itemCssClass + (selected ? " " + this._itemSelectedCssClass : "") + (highlighted ? " " + highlight : "");
    },

    _toggle: function (item, option) {
        option.selected = !option.selected;
        this._setItemClass(item, option, true);
        this._showText();
        var handler = this.get_events().getHandler(option.selected ? "itemSelected" : "itemDeselected");
        if (handler) {
            handler(this, new QuariRio.MultiDropdownItemEventArgs(option));
        }
    },

    _onDocumentClick: function (e) {
        // A click outside the TextBox and the flyout closes the flyout.
        if (this._flyout && e.target !== this.get_element() && !this._flyout.contains(e.target)) {
            this._flyout.style.display = "none";
        }
    },

    get_flyoutCssClass: function () { return this._flyoutCssClass; },
    set_flyoutCssClass: function (value) { this._flyoutCssClass = value; },
    get_itemCssClass: function () { return this._itemCssClass; },
    set_itemCssClass: function (value) { this._itemCssClass = value; },
    get_itemHighlightedCssClass: function () { return this._itemHighlightedCssClass; },
    set_itemHighlightedCssClass: function (value) { this._itemHighlightedCssClass = value; },
    get_itemSelectedCssClass: function () { return this._itemSelectedCssClass; },
    set_itemSelectedCssClass: function (value) { this._itemSelectedCssClass = value; },
    get_itemSelectedHighlightedCssClass: function () { return this._itemSelectedHighlightedCssClass; },
    set_itemSelectedHighlightedCssClass: function (value) { this._itemSelectedHighlightedCssClass = value; },
    get_disabledTooltip: function () { return this._disabledTooltip; },
    set_disabledTooltip: function (value) { this._disabledTooltip = value; },
    get_rows: function () { return this._rows; },
    set_rows: function (value) { this._rows = value; },
    get_listBox: function () { return this._listBox; },
    set_listBox: function (value) { this._listBox = value; },
    get_disabledList: function () { return this._disabledList; },
    set_disabledList: function (value) { this._disabledList = value; },

    add_itemSelected: function (handler) { this.get_events().addHandler("itemSelected", handler); },
    remove_itemSelected: function (handler) { this.get_events().removeHandler("itemSelected", handler); },
    add_itemDeselected: function (handler) { this.get_events().addHandler("itemDeselected", handler); },
    remove_itemDeselected: function (handler) { this.get_events().removeHandler("itemDeselected", handler); }
};

QuariRio.MultiDropdownBehavior.registerClass("QuariRio.MultiDropdownBehavior", Sys.UI.Behavior);

// The arguments of itemSelected and itemDeselected: get_item() returns the ListBox option.
QuariRio.MultiDropdownItemEventArgs = function (item) {
    QuariRio.MultiDropdownItemEventArgs.initializeBase(this);
    this._item = item;
};

QuariRio.MultiDropdownItemEventArgs.prototype = {
    get_item: function () { return this._item; }
};

QuariRio.MultiDropdownItemEventArgs.registerClass("QuariRio.MultiDropdownItemEventArgs", Sys.EventArgs);
