// Stand-in for the external file differ program (FileDiffer.exe in the engine's Bin folder): it takes the two file paths the editor passes and reports whether the files differ, in its exit code and in a line of FileDiffer.log beside it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;

namespace NationalInstruments.TestStand.FileDiffer
{
    public static class FileDifferProgram
    {
        public const string ProgramName = "FileDiffer.exe";
        public const string LogName = "FileDiffer.log";

        // Writes the program into the folder: a small executable whose Main hands its arguments and its folder to Compare.
        public static void Install(string folder)
        {
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("FileDiffer"), AssemblyBuilderAccess.Save, folder);
            ModuleBuilder module = assembly.DefineDynamicModule("FileDiffer", ProgramName);
            TypeBuilder type = module.DefineType("FileDiffer.Program", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), new[] { typeof(string[]) });
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Ldstr, typeof(FileDifferProgram).Assembly.Location);
            il.Emit(OpCodes.Call, typeof(Assembly).GetMethod("LoadFrom", new[] { typeof(string) }));
            il.Emit(OpCodes.Ldstr, typeof(FileDifferProgram).FullName);
            il.Emit(OpCodes.Callvirt, typeof(Assembly).GetMethod("GetType", new[] { typeof(string) }));
            il.Emit(OpCodes.Ldstr, "Compare");
            il.Emit(OpCodes.Callvirt, typeof(Type).GetMethod("GetMethod", new[] { typeof(string) }));
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ldc_I4_2);
            il.Emit(OpCodes.Newarr, typeof(object));
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Stelem_Ref);
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Ldc_I4_1);
            il.Emit(OpCodes.Ldstr, folder);
            il.Emit(OpCodes.Stelem_Ref);
            il.Emit(OpCodes.Callvirt, typeof(MethodBase).GetMethod("Invoke", new[] { typeof(object), typeof(object[]) }));
            il.Emit(OpCodes.Unbox_Any, typeof(int));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save(ProgramName);
        }

        // The program's work: 0 when both files hold the same content, 1 when they differ, 2 when a file is missing.
        public static int Compare(string[] args, string folder)
        {
            string first = args.Length > 0 ? args[0] : "", second = args.Length > 1 ? args[1] : "";
            int result;
            string verdict;
            if (!File.Exists(first) || !File.Exists(second))
            {
                result = 2;
                verdict = "missing " + (File.Exists(first) ? second : first);
            }
            else
            {
                result = Content(first) == Content(second) ? 0 : 1;
                verdict = result == 0 ? "same" : "differ";
            }
            string line = "\"" + first + "\" \"" + second + "\": " + verdict;
            File.AppendAllText(Path.Combine(folder, LogName), line + Environment.NewLine);
            return result;
        }

        // A file's content as compared: the id of the editor's file that a temporary copy records (an attribute of its
        // data) tells where the copy came from and is no difference; a file that is not XML is compared as its text.
        static string Content(string path)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (XmlException)
            {
                return File.ReadAllText(path);
            }
            foreach (XmlNode id in doc.SelectNodes("//Attributes/Prop[@name='NI_TS_UNSAVED_FILE_ID']").Cast<XmlNode>().ToList())
            {
                XmlNode attributes = id.ParentNode;
                attributes.RemoveChild(id);
                if (!attributes.HasChildNodes) attributes.ParentNode.RemoveChild(attributes);
            }
            return doc.OuterXml;
        }
    }
}
