namespace AdsPanel { public static class StringLookup { public static string bp(int id) { return id.ToString(); } } }
