/*
 * Fills the default injection container during Awake. Each listed scene object is registered under
 * its own runtime type, each "class:need" string maps one type to a proxy for another, and
 * Settings resolves to its singleton instance.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;
using System;

public class DependencyContainer : MonoBehaviour {

    DependencyInjection injections = DependencyInjectionExt.GetDefault ();

    public List <MonoBehaviour> instancies;
    //           class:need
    public List <String> classes;

    void Awake () {
        foreach (var obj in instancies) {
            injections.Register (obj.GetType (), new InstancyProxy<MonoBehaviour> (obj), string.Empty);
        }

        foreach (var cl in classes) {
            // For example, "A:B" registers A with a proxy for B, and "A" alone maps A to itself.
            // Names that Type.GetType cannot resolve are skipped.
            var spl = cl.Split (new [] {':'});
            var type = Type.GetType(spl [0]);
            var need = spl.Length <= 1 ? type : Type.GetType(spl [1]);
            if (type != null && need != null) {
                injections.Register (type, new TypeInstProxy(need), string.Empty);
            }
        }

        injections.Register (typeof(Settings), delegate(out bool reslove) {
            reslove = false;
            return Settings.Instance;
        }, string.Empty);

        // This needs a first child carrying a ShaderLibrary, which registers last.
        var libraryObj = transform.GetChild (0);
        var library = libraryObj.GetComponent<ShaderLibrary> ();
        library.RegisterDependency (string.Empty);
    }
}
