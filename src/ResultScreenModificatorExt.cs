/// <summary>
/// Extension reads that fall back to the default value or false when the modificator is missing or
/// destroyed.
/// </summary>
public static class ResultScreenModificatorExt {
	public static int RecordsNum (this ResultScreenModificator self, int defaultValue) {
		return self && self.forcedRecordsValue>0 ? self.forcedRecordsValue : defaultValue;
	}
	
	public static bool Busted (this ResultScreenModificator self) {
		return self && self.busted;
	}
}
