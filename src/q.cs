namespace AdsPanel { public static class q { public static string ck(int id) { return id.ToString(); } } }
