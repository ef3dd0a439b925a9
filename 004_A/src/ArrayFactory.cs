// ArrayFactory is the name under which some files call LangSupport's array and number helpers
// (NewJaggedArray, DoubleToLongBits, ...).
global using ArrayFactory = LangSupport;
