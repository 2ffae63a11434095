// The entity property type of this part is the one of the Common library.
global using EntityPropertyType = TalraRo.TableXplorer.Common.EntityPropertyType;
