/*
 * Attribute that takes one string argument, which its constructor ignores and never stores.
 */
using System;
namespace A {
  class AssemblyInfoAttribute : Attribute {
    public AssemblyInfoAttribute(string str) { }
  }
}
