using System;

// The Google Visualization answer of the promo sheet:
// {"table":{"cols":[...],"rows":[{"c":[{"v":...},null,...]}]}}. Fields are named as its keys so that
// JsonUtility fills them.
[Serializable]
public class GSheet {
	public Table table;

	public Table getTable() { return table; }
}

[Serializable]
public class Table {
	public Cols[] cols;
	public Rows[] rows;

	public Cols[] getCols() { return cols; }
	public Rows[] getRows() { return rows; }
}

// Only the number of columns is read.
[Serializable]
public class Cols {
}

[Serializable]
public class Rows {
	public C[] c;

	public C[] getC() { return c; }
}

// One cell; a blank cell is null in its row.
[Serializable]
public class C {
	public string v;

	public string getV() { return v; }
}
