/*
 * Wraps a form dictionary and keeps its field list and a lazily built AcroFormState in step.
 * RegisterField appends ordinary fields to an array in the dictionary, creating the array if
 * needed. Radio buttons instead go under a group dictionary that is found by name or newly
 * created, and the group is what enters an array. UnregisterField walks up parent links: it drops
 * a field from its parent's kid array and recurses when that parent becomes empty. A field with no
 * parent kid array is removed from an array in the form dictionary. The AcroFormState is built on
 * the first read of AcroForm, either wrapping an existing dictionary or storing a new one.
 */
using System.Collections.Generic;

class AcroFormManager {
  private readonly PdfDictionary2 formDictionary;
  /// <summary>
  /// Null until AcroForm is first read, when CreateAcroForm fills it.
  /// </summary>
  private AcroFormState acroForm;

  internal AcroFormState AcroForm {
    get {
      if(acroForm == null)
        CreateAcroForm();

      return acroForm;
    }
  }

  internal PdfString FileId {
    get {
      // Returns null when the entry is missing or is not a PdfString.
      return formDictionary[StringLookup.agku("", 58273)] as PdfString;
    }
  }

  internal AcroFormManager() {
    formDictionary = new PdfDictionary2();
  }

  /// <summary>
  /// Wraps the given dictionary, so every change made through this manager lands in it.
  /// </summary>
  internal AcroFormManager(PdfDictionary2 dictionary) {
    formDictionary = dictionary;
  }

  internal void RegisterField(Bytescout.PDF.Field field) {
    // Creates the array on the first registration so the Add calls below always have a target.
    if(formDictionary[StringLookup.agku("", 60319)] as PdfArray == null)
      formDictionary.Set(StringLookup.agku("", 60319), new PdfArray());

    // Radio buttons are not added to the array directly; AddRadioButton attaches them under a
    // group instead.
    if(field is Bytescout.PDF.RadioButton) {
      AddRadioButton(field);
      return;
    }

    (formDictionary[StringLookup.agku("", 60319)] as PdfArray).Add(field.BaseDictionary);
  }

  internal void UnregisterField(PdfDictionary2 fieldDictionary) {
    // A field whose parent dictionary has a kid array is removed only from that array; when the
    // last kid goes, the parent is unregistered the same way, so empty groups disappear up the
    // chain.
    if(fieldDictionary[StringLookup.agku("", 57821)] is PdfDictionary2 parent) {
      if(parent[StringLookup.agku("", 61819)] is PdfArray kids) {
        for(int index = 0; index < kids.Count; index++)
          if(kids[index] == fieldDictionary) {
            kids.RemoveAt(index);
            break;
          }

        if(kids.Count == 0)
          UnregisterField(parent);

        return;
      }
    }

    // Only the first matching entry is removed; later duplicates stay.
    PdfArray fields = formDictionary[StringLookup.agku("", 61645)] as PdfArray;

    for(int index = 0; index < fields.Count; index++)
      if(fields[index] == fieldDictionary) {
        fields.RemoveAt(index);
        break;
      }
  }

  internal PdfDictionary2 GetFormDictionary() {
    return formDictionary;
  }

  private void CreateAcroForm() {
    // An existing dictionary under this key is wrapped; otherwise the new state's dictionary is
    // stored so later reads reach the same object.
    if(formDictionary[StringLookup.agku("", 57481)] is PdfDictionary2 resources) {
      acroForm = new AcroFormState(resources, false);
    } else {
      acroForm = new AcroFormState(false);

      formDictionary.Set(StringLookup.agku("", 57481), acroForm.Dictionary);
    }
  }

  private void AddRadioButton(Bytescout.PDF.Field field) {
    // Groups are matched by field name, so radio buttons with the same name share one group.
    PdfDictionary2 group = FindRadioGroup(field.Name);

    if(group == null)
      group = CreateRadioGroup(field.Name);

    PdfArray kids = group[StringLookup.agku("", 60453)] as PdfArray;

    if(kids == null) {
      kids = new PdfArray();
      group.Set(StringLookup.agku("", 60453), kids);
    }

    // A checked button writes its export value into two entries of the group; a later checked
    // button with the same name overwrites both.
    if(field is Bytescout.PDF.RadioButton && (field as Bytescout.PDF.RadioButton).Checked) {
      group.Set(StringLookup.agku("", 57532), new PdfName2((field as Bytescout.PDF.RadioButton).ExportValue));
      group.Set(StringLookup.agku("", 62698), new PdfName2((field as Bytescout.PDF.RadioButton).ExportValue));
    }

    // The group lists the field as a kid, and the field's own dictionary gets a reference to the
    // group.
    kids.Add(field.BaseDictionary);
    field.BaseDictionary.Set(StringLookup.agku("", 58792), group);

    field.BaseDictionary.Remove(StringLookup.agku("", 57964));
  }

  private PdfDictionary2 CreateRadioGroup(string name) {
    PdfDictionary2 group = new PdfDictionary2();

    group.Set(StringLookup.agku("", 58353), new PdfName2(StringLookup.agku("", 59438)));
    // 49152 >> 15 is 1, which is odd, so a group created here passes the flag test in
    // FindRadioGroup.
    group.Set(StringLookup.agku("", 60860), new PdfNumber(49152));
    group.Set(StringLookup.agku("", 58856), new PdfName2(StringLookup.agku("", 62394)));
    group.Set(StringLookup.agku("", 59963), new PdfName2(StringLookup.agku("", 62394)));
    group.Set(StringLookup.agku("", 62755), new PdfArray());
    group.Set(StringLookup.agku("", 63559), new PdfString(name, false));

    (formDictionary[StringLookup.agku("", 62447)] as PdfArray).Add(group);

    return group;
  }

  private PdfDictionary2 FindRadioGroup(string name) {
    // Linear scan returning the first candidate that has all three entries with the expected
    // types, a matching type name, title text equal to name and bit 15 of the flags set. For
    // example, flags 49152 give 49152 >> 15 = 1 and match, while flags 16384 give 0 and are
    // skipped. Returns null when the array is absent or nothing matches.
    if(formDictionary[StringLookup.agku("", 59990)] is PdfArray fields) {
      for(int k = 0; k < fields.Count; k++) {
        if(fields[k] is PdfDictionary2 candidate) {
          PdfName2 type;
          PdfNumber flags;
          PdfString title;

          if((type = candidate[StringLookup.agku("", 61373)] as PdfName2) != null)
            if((flags = candidate[StringLookup.agku("", 61248)] as PdfNumber) != null)
              if((title = candidate[StringLookup.agku("", 57559)] as PdfString) != null)
                if(type.GetValue() == StringLookup.agku("", 57613))
                  if(title.GetText() == name)
                    if((((uint)flags.GetValue()) >> 15) % 2 != 0)
                      return candidate;
        }
      }
    }

    return null;
  }
}
