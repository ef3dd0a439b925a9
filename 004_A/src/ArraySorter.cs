// ArraySorter is the name under which the hierarchic layerers and the port allocator call
// ArrayUtilities' sorting helpers (SortArrayWithComparer, SortArrayRange).
global using ArraySorter = ArrayUtilities;
