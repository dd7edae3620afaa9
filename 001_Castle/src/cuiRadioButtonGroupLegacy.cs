/*
 * Builds radio buttons into a jagged array of rows through factories for row, column, grid and
 * square mutually exclusive layouts. Each button's validator releases the other pressed buttons in
 * its row, and in the mutex layout also those in its column. buttonPressed records the pressed
 * button, writes its Value into that row's answer storage and fires onButtonEvent with a row-major
 * index. setByAnswer presses the buttons matching stored answers once a factory finishes. Resizing
 * repositions the buttons proportionally, and window data stores the layout type and dimensions
 * while leaving the buttons out of the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Utilities;
using Castle.Units;

namespace Castle
{
    public class cuiRadioButtonGroupLegacy : cuiWindow, cuiRadioButtonGroupInterface
    {
		/// <summary>
		/// Recorded by each factory and written out by getWindowDataAttributes.
		/// </summary>
		protected enum GridType
		{
			Row,
			Column,
			Grid,
			MutexGrid
		}

		protected cuiRadioButton currentSelection;
		/// <summary>
		/// Indexed as array[row][col]. The Row and Column layouts both keep all their buttons in
		/// array[0].
		/// </summary>
		protected cuiRadioButton[][] array;
		
		/// <summary>
		/// Holds one answer text per row. A null entry means that row's choice is not stored
		/// anywhere.
		/// </summary>
		private dtTextInterface[] answerList;
		/// <summary>
		/// Holds the size last requested through Size, while the base window size itself is set to
		/// zero.
		/// </summary>
		protected Vector2i groupWindowSize;
		private bool isColumn = false;
		private bool readOnly = false;

		private GridType gridType;

		private Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> _onButtonEvent = new Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int>();

		/// <summary>
		/// Allocates rows × columns slots, which stay null until a factory fills them with buttons.
		/// </summary>
		protected cuiRadioButtonGroupLegacy(cuiWindow parent, int rows, int columns, string name) : base (parent, name)
		{
			this.array = new cuiRadioButton[rows][];
			this.answerList = new dtTextInterface[rows];
			for (int i = 0; i < rows; i++) {
				this.array[i] = new cuiRadioButton[columns];
			}
		}
		
		//static functions have been added to support the definition 
		//in the cui file.
		public static cuiRadioButtonGroupLegacy makeRow(cuiWindow parent, int columns, List<dtTextInterface> columnValues = null, dtTextInterface answerStorage = null, string name = "")
		{
			// Only the CUI and UNITY3D backends are handled here.
			cuiRadioButtonGroupLegacy group = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.CUI)
			{
				group = new cuiRadioButtonGroupLegacy(parent, 1, columns, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				group = new cuiRadioButtonGroupLegacy_Unity3D(parent, 1, columns, name);
			}
			
			group.gridType = GridType.Row;
			group.answerList[0] = answerStorage;
			// Assigning the method to a local makes all buttons share one delegate instance.
			Defines.ValidateRadioStateSource validator = group.validateSingleRow;
			
			Vector2i cursor = new Vector2i(0,0);
			Vector2i size = new Vector2i(25, 25);
			for (int i = 0; i < group.array[0].Length; i++) {
				if (columnValues != null) {
					group.array[0][i] = cuiRadioButton.makeRadioButton(group, columnValues[i], string.Empty);
				} else {
					group.array[0][i] = cuiRadioButton.makeRadioButton(group, string.Empty, string.Empty);
				}
				group.array[0][i].ValidateNextStateSource = validator;
				group.array[0][i].onClickDelegate += group.buttonPressed;
				group.array[0][i].onReleaseDelegate += group.buttonPressed;
				group.array[0][i].Pos = cursor;
				group.array[0][i].Size = size;
				// Each step advances by 1.1 times the width: 25 * 1.1 = 27.5, which truncates to
				// 27, leaving a 2-pixel gap.
				cursor.x += (int)((float)size.x * 1.1f);
			}
			// Presses the button whose Value equals the stored answer, if answerStorage was given.
			group.setByAnswer();
			return group;
		}
		
		//makes a group of radio buttons laid out as column.
		//rows is how many radio buttons are in the column.
		//rowValues are the values for the radio button label for item[i].
		//answerStorage is the place to store the value of the last selected item.  Can be null.
		//name is name given to the group.
		public static cuiRadioButtonGroupLegacy makeColumn(cuiWindow parent, int rows, List<dtTextInterface> rowValues = null, dtTextInterface answerStorage = null, string name = "")
		{
			// The column is built as one array row of `rows` buttons. The isColumn flag makes the
			// Size setter stack them vertically.
			cuiRadioButtonGroupLegacy group = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.CUI)
			{
				group = new cuiRadioButtonGroupLegacy(parent, 1, rows, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				group = new cuiRadioButtonGroupLegacy_Unity3D(parent, 1, rows, name);
			}
			
			group.isColumn = true;
			group.gridType = GridType.Column;
			group.answerList[0] = answerStorage;
			Defines.ValidateRadioStateSource validator = group.validateSingleRow;
			
			Vector2i cursor = new Vector2i(0,0);
			Vector2i size = new Vector2i(25, 25);
			for (int i = 0; i < group.array[0].Length; i++) {
				if (rowValues != null) {
					group.array[0][i] = cuiRadioButton.makeRadioButton(group, rowValues[i], string.Empty);
				} else {
					group.array[0][i] = cuiRadioButton.makeRadioButton(group, string.Empty, string.Empty);
				}
				group.array[0][i].ValidateNextStateSource = validator;
				group.array[0][i].onClickDelegate += group.buttonPressed;
				group.array[0][i].onReleaseDelegate += group.buttonPressed;
				group.array[0][i].Pos = cursor;
				group.array[0][i].Size = size;
				// Moves down by 27 pixels, the same truncated 1.1 × 25 step used horizontally in
				// makeRow.
				cursor.y += (int)((float)size.y * 1.1f);
			}
			group.setByAnswer();
			return group;
		}

		/// <summary>
		/// Each row gets its own answer entry. When given, answerStorage needs at least `rows`
		/// entries and columnValues at least `columns` entries.
		/// </summary>
		public static cuiRadioButtonGroupLegacy makeGrid(cuiWindow parent, int columns, int rows, List<dtTextInterface> columnValues = null, List<dtTextInterface> answerStorage = null, string name = "")
		{
			cuiRadioButtonGroupLegacy group = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.CUI) {
				group = new cuiRadioButtonGroupLegacy(parent, rows, columns, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				group = new cuiRadioButtonGroupLegacy_Unity3D(parent, rows, columns, name);
			}
			
			group.gridType = GridType.Grid;
			Defines.ValidateRadioStateSource validator = group.validateGrid;
			
			Vector2i cursor = new Vector2i(0,0);
			Vector2i size = new Vector2i(25, 25);
			for (int i = 0; i < group.array.Length; i++) {
				if (answerStorage != null) {
					group.answerList[i] = answerStorage[i];
				}
				for (int j = 0; j < group.array[i].Length; j++) {
					if (columnValues != null) {
						group.array[i][j] = cuiRadioButton.makeRadioButton(group, columnValues[j], string.Empty);
					} else {
						group.array[i][j] = cuiRadioButton.makeRadioButton(group, string.Empty, string.Empty);
					}
					group.array[i][j].ValidateNextStateSource = validator;
					group.array[i][j].onClickDelegate += group.buttonPressed;
					group.array[i][j].onReleaseDelegate += group.buttonPressed;
					group.array[i][j].Pos = cursor;
					group.array[i][j].Size = size;
					cursor.x += (int)((float)size.x * 1.1f);
				}
				cursor.y += (int)((float)size.y * 1.1f);
				// Resets x so that every row starts at the left edge.
				cursor.x = 0;
			}
			group.setByAnswer();
			return group;
		}
		
		/// <summary>
		/// Builds a dimension × dimension grid in which validateExclussively keeps at most one
		/// pressed button per row and per column.
		/// </summary>
		public static cuiRadioButtonGroupLegacy makeMutuallyExclusive(cuiWindow parent, int dimension, List<dtTextInterface> columnValues = null, List<dtTextInterface> answerStorage = null, string name = "")
		{
			cuiRadioButtonGroupLegacy group = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.CUI) {
				group = new cuiRadioButtonGroupLegacy(parent, dimension, dimension, name);
			} else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
				group = new cuiRadioButtonGroupLegacy_Unity3D(parent, dimension, dimension, name);
			}
			
			group.gridType = GridType.MutexGrid;
			Defines.ValidateRadioStateSource validator = group.validateExclussively;
			
			Vector2i cursor = new Vector2i(0,0);
			Vector2i size = new Vector2i(25, 25);
			for (int i = 0; i < group.array.Length; i++) {
				if (answerStorage != null) {
					group.answerList[i] = answerStorage[i];
				}
				for (int j = 0; j < group.array[i].Length; j++) {
					if (columnValues != null) {
						group.array[i][j] = cuiRadioButton.makeRadioButton(group, columnValues[j], string.Empty);
					} else {
						group.array[i][j] = cuiRadioButton.makeRadioButton(group, string.Empty, string.Empty);
					}
					group.array[i][j].ValidateNextStateSource = validator;
					group.array[i][j].onClickDelegate += group.buttonPressed;
					group.array[i][j].onReleaseDelegate += group.buttonPressed;
					group.array[i][j].Pos = cursor;
					group.array[i][j].Size = size;
					cursor.x += (int)((float)size.x * 1.1f);
				}
				cursor.y += (int)((float)size.y * 1.1f);
				cursor.x = 0;
			}
			group.setByAnswer();
			return group;
		}
		
		public Castle.Generics.ObservableEvent<cuiRadioButtonGroupInterface, cuiRadioButton, int> onButtonEvent
		{
			get { return _onButtonEvent; }
			set { _onButtonEvent = value; }
		}

		/// <summary>
		/// Every slot must hold a button, which the factories guarantee.
		/// </summary>
		public void releaseAll()
		{
			for (int i = 0; i < array.Length; i++) {
				for (int j = 0; j < array[i].Length; j++) {
					array[i][j].release(false);
				}
			}
		}

		/// <summary>
		/// The value must not be null, because its State is read first. A button that is not
		/// pressed is clicked before being stored.
		/// </summary>
		public cuiRadioButton CurrentSelection
		{
			get { return currentSelection; }
			set { 
				if (value.State != cuiButton.ButtonState.Depressed) {
					value.click(false);
				}
				currentSelection = value;
			}
		}

		/// <summary>
		/// Always returns a one-element list, which holds null when nothing has been selected.
		/// </summary>
		public List<cuiRadioButton> CurrentSelectionList 
		{
			get {
				List<cuiRadioButton> list = new List<cuiRadioButton>();
				list.Add(currentSelection);
				return list;
			}
		}

		/// <summary>
		/// The index is row-major: in a 3-column grid, row 1 column 2 gives 1*3+2 = 5. A press
		/// records the selection and stores the button's Value, and a release clears the row's
		/// answer. Exceptions, such as those from a null answer entry, are swallowed, and the event
		/// fires either way.
		/// </summary>
		protected void buttonPressed(cuiButton sender)
		{
			int r = 0;
			int c = 0;
			if (findButton((cuiRadioButton)sender, out r, out c))
			{
				int num = r*array[r].Length + c;
				try
				{
					if (sender.State == cuiButton.ButtonState.Depressed)
					{
						currentSelection = sender as cuiRadioButton;
						answerList[r].RawValue = sender.Value;
					}
					else
					{
						answerList[r].RawValue = string.Empty;
					}
				}
				catch (Exception) {}
				
				if(onButtonEvent != null)
				{
					onButtonEvent.fire(this, (cuiRadioButton)sender, num);
				}
			}
		}

		/// <summary>
		/// Rows without storage are skipped. Within a row, every button whose Value matches the
		/// stored answer is clicked.
		/// </summary>
		private void setByAnswer()
		{
			for (int row = 0; row < answerList.Length; row++) {
				dtTextInterface answer = answerList[row];
				if (answer != null) {
					foreach (cuiRadioButton col in array[row]) {
						if (col.Value == answer.Value) {
							col.click(false);
						}
					}
				}
			}
		}
				
		/// <summary>
		/// Only moves to Depressed are accepted. Each accepted press releases the other pressed
		/// buttons in row 0, the only row the Row and Column layouts use.
		/// </summary>
		protected bool validateSingleRow(cuiRadioButton button, cuiButton.ButtonState state)
		{
			return (state == cuiButton.ButtonState.Depressed) 
				&& validateByRow(0, button);
		}
		
		/// <summary>
		/// Accepts only a press of a button found in the array, releasing the other pressed buttons
		/// in that button's row.
		/// </summary>
		protected bool validateGrid(cuiRadioButton button, cuiButton.ButtonState state)
		{
			int row = 0;
			int col = 0;
			if (state == cuiButton.ButtonState.Depressed) {
				if(findButton(button, out row, out col))
				{
					validateByRow(row,button);
					return true;
				}
			}
			
			return false;
		}	
		
		/// <summary>
		/// Releases the pressed buttons in the same column on other rows, then the others in the
		/// same row. For example, pressing (1,2) in a 3×3 grid releases (0,2), (2,2), (1,0) and
		/// (1,1).
		/// </summary>
		protected bool validateExclussively(cuiRadioButton button, cuiButton.ButtonState state)
		{
			int row = 0;
			int col = 0;
			if(state == cuiButton.ButtonState.Depressed)
			{
				if(findButton(button, out row, out col))
				{
					for (int i = 0; i< array.Length; i++) {
						if (row != i && array[i][col].State == cuiButton.ButtonState.Depressed) {
							array[i][col].release(false);
						}
					}
					validateByRow(row, button);
					return true;
				}
			}
			
			return false;
		}	
		
		/// <summary>
		/// Always returns true, so callers may treat it as a step rather than a test.
		/// </summary>
		private bool validateByRow(int row, cuiButton button)
		{
			foreach (cuiRadioButton c in array[row]) {
				if (c != button && c.State == cuiButton.ButtonState.Depressed) {
					c.release(false);
				}
			}
			return true;
		}

		/// <summary>
		/// This is a linear search. When it returns false, row ends at array.Length and the out
		/// values carry no meaning.
		/// </summary>
		private bool findButton(cuiRadioButton button, out int row, out int col)
		{
			row = 0;
			col = 0;
			for (row = 0; row < array.Length; row++)
				for (col = 0; col < array[row].Length; col++)
					if (array[row][col] == button)
						return true;
			return false;
		}
				
		public void release()
		{
			for (int i = 0; i < array.Length; i++) {
				for (int j = 0; j < array[i].Length; j++) {
					array[i][j].release(false);
				}
			}
		}

		/// <summary>
		/// Decodes a row-major number, so with 3 columns, 5 gives row 1 and column 2. An
		/// out-of-range number yields null through the catch in getButton(row, col).
		/// </summary>
		public cuiRadioButton getButton(int button)
		{
			if(array.Length == 0)
				return null;
			int row = 0;
			int col = 0;
			getButtonCoord(button, out row, out col);
			return getButton(row, col);
		}
		
		public cuiRadioButton getButton(int row, int col)
		{
			try
			{
				return array[row][col];
			}
			catch (Exception) 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns false only for an empty array; buttonNum itself is not range-checked, and the
		/// row width is taken from row 0.
		/// </summary>
		public bool getButtonCoord(int buttonNum, out int row, out int col)
		{
			col = 0;
			row = 0;
			if(array.Length == 0)
				return false;	
			row = buttonNum/array[0].Length;
			col = buttonNum % array[0].Length;
			return true;
		}
		
		public void setSound(cuiButton.ButtonState state, cuiButton.ButtonStateTransition transition, casSound sound)
		{
			for (int i = 0; i < array.Length; i++) {
				for (int j = 0; j < array[i].Length; j++) {
					array[i][j].setSound(state, transition, sound);
				}
			}
		}

		#region cuiWindow overrides

		/// <summary>
		/// Only a change from the last requested size does anything. The base size becomes zero,
		/// and the buttons this group parents are spread by integer division. For example, a Row of
		/// 4 set to (200, 30) gives a colWidth of 50 and x positions 0, 50, 100 and 150. In Column
		/// mode, a Column of 4 set to (30, 200) gets y positions 0, 50, 100 and 150. Button sizes
		/// are left unchanged.
		/// </summary>
		public override Vector2i Size
		{
			get 
			{
				return base.Size;
			}
			set 
			{
				if (groupWindowSize.x != value.x || groupWindowSize.y != value.y) {
					base.Size = new Vector2i(0, 0);
					groupWindowSize = value;
					//make the buttons live within this group.
					int rowHeight = value.y/array.Length;
					for (int i = 0; i < array.Length; i++)
					{
						int colWidth = value.x/array[i].Length;
						for (int j = 0; j < array[i].Length; j++)
						{
							if (array[i][j].Parent == this)
							{
								if (isColumn) {
									array[i][j].Pos = new Vector2i((value.x/array.Length) * i, (value.y/array[i].Length) * j);
								} else {
									array[i][j].Pos = new Vector2i(colWidth * j, rowHeight * i);
								}
							}
						}
					}
				}
			}
		}

		public Vector2i GroupWindowSize
		{
			get { return groupWindowSize; }
			// Size is assigned first, so its comparison still sees the old value and the layout
			// runs.
			set { Size = value; groupWindowSize = value; }
		}
		
		/// <summary>
		/// Pushes the flag to every button before storing it.
		/// </summary>
		public bool ReadOnly
		{
			get { return readOnly; }
			set { 
				for (int i = 0; i < array.Length; i++)
				{
					for (int j = 0; j < array[i].Length; j++) 
					{
						array[i][j].ReadOnly = value;
					}
				}
				readOnly = value;
			}
		}

        public override Type getUnityType()
        {
			return this.GetType();
		}

        /// <summary>
        /// TrimStart with a char array strips any leading characters from the set C, a, s, t, l, e
        /// and the dot, not the prefix as a whole. For "Castle.cuiRadioButtonGroupLegacy" it stops
        /// at the lowercase c. Buttons are left out of the children, and only other sub-windows are
        /// written.
        /// </summary>
        public override cuiWindowDataType getWindowData()
        {
			string trimChars = "Castle.";
			cuiWindowDataType winDat = new cuiWindowDataType(
				this.getUnityType().ToString().TrimStart(trimChars.ToCharArray()),
				Name
			);
			winDat.attributes = getWindowDataAttributes();
			List<cuiWindow> buttons = new List<cuiWindow>();
			foreach (cuiWindow[] bArray in array) {
				foreach (cuiWindow b in bArray) {
					buttons.Add(b);
				}
			}

			foreach (cuiWindow w in SubWindows) {
				if (!buttons.Contains(w)) {
					winDat.children.Add(w.getWindowData());
				}
			}
			return winDat;
		}

        /// <summary>
        /// Writes the layout type and size, then the dimensions for that layout: a button count for
        /// Row or Column, and both rows and columns for the grid types.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attrs = base.getWindowDataAttributes();
			attrs.Add(cuiFactory.makeGroupTypeAttr(gridType.ToString()));
			attrs.Add(cuiFactory.makeGroupSizeAttr(GroupWindowSize));
			switch(gridType) {
				case GridType.Row:
					// Row and Column groups both store one array row, so the button count is the
					// length of that row.
					attrs.Add(cuiFactory.makeRowAttr(array[0].Length));
					break;
				case GridType.Column:
					attrs.Add(cuiFactory.makeColumnsAttr(array[0].Length));
					break;
				case GridType.Grid:
				case GridType.MutexGrid:
					attrs.Add(cuiFactory.makeRowAttr(array.Length));
					attrs.Add(cuiFactory.makeColumnsAttr(array[0].Length));
					break;
			}
			return attrs;
		}
	
        #endregion
    }
}
