/*
 * Opens or closes an imprint dialog from a single handler. When the dialog is not enabled,
 * OnShowImpressum sets ForceOnTop, shows the dialog and then calls DisplayAcknowledgements. That
 * method finds the scene's ImprintText component and, the first time only, appends an
 * acknowledgments section followed by the license text held in Apache2point0LicenseContent. It
 * also raises the height of the text's parent panel so the longer text has room. Because the
 * appended text carries its own marker, later openings leave the text and panel size as they
 * already are.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Presentation.Controllers
{
    /// <summary>
    /// Holds no per-instance state of its own. Whether text was already appended is read back from
    /// the ImprintText component each time, not kept in a field.
    /// </summary>
    public class ImprintController : DialogControllerBase
    {
        /// <summary>
        /// Acts as a toggle. A call while IsEnabled is true closes the dialog, and a call while it
        /// is false opens it and fills in the acknowledgments.
        /// </summary>
        public void OnShowImpressum()
        {
            if (IsEnabled)
            {
                // Closing takes the early return, so DisplayAcknowledgements is not reached and
                // the text stays as it was for the next opening.
                Close();
                return;
            }

            // Set before ShowDialog, the same order HelpController.ShowHelp uses.
            ForceOnTop = true;

            ShowDialog();
            // Runs after ShowDialog because GameObject.Find in DisplayAcknowledgements only
            // returns active objects.
            DisplayAcknowledgements();
        }

        private void DisplayAcknowledgements()
        {
            // GameObject.Find searches the whole scene by name, not this dialog's children, and
            // takes the first active object called ImprintText. The text panel therefore has to
            // carry that exact name.
            var textComponent = GameObject.Find("ImprintText").GetComponent<Text>();

            // The heading word acts as a marker that keeps the append to one time. Without this
            // check, every opening would add another copy of the section and the text would keep
            // growing. If the text in the scene already contains the word, nothing is added and
            // the panel keeps its size.
            if (!textComponent.text.Contains("Acknowledgments"))
            {
                // The panel that is resized is the direct parent of the ImprintText object, so the
                // text has to stay one level below the panel it fills.
                var imprintPanelRectTransform = textComponent.transform.parent.GetComponent<RectTransform>();
                // Keeps the panel's current width and sets a fixed height of 6300 so the appended
                // license fits. If the appended text or its font sizes change, this height has to
                // be changed with them, because it is not measured from the text.
                imprintPanelRectTransform.sizeDelta = new Vector2(imprintPanelRectTransform.sizeDelta.x, 6300);

                textComponent.text += Environment.NewLine + Environment.NewLine + Environment.NewLine + "<size=24>Acknowledgments:</size>"
                                    + Environment.NewLine + "<size=20>Android Support Library V4</size>" + Environment.NewLine + "<size=18>" + Apache2point0LicenseContent + "</size>";
            }
        }

        /// <summary>
        /// Built once by the static initializer, before its first use in DisplayAcknowledgements
        /// even though it is declared after that method. It starts with a line break so the body
        /// begins on its own line below the library name, and each source line keeps its leading
        /// and trailing tab. Environment.NewLine depends on the platform the app runs on, so the
        /// line endings and the string's length differ between platforms.
        /// </summary>
        private static string Apache2point0LicenseContent = Environment.NewLine +
        "	                                 Apache License	" + Environment.NewLine +
        "	                           Version 2.0, January 2004	" + Environment.NewLine +
        "	                        http://www.apache.org/licenses/	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   TERMS AND CONDITIONS FOR USE, REPRODUCTION, AND DISTRIBUTION	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   1. Definitions.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"License\" shall mean the terms and conditions for use, reproduction,	" + Environment.NewLine +
        "	      and distribution as defined by Sections 1 through 9 of this document.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Licensor\" shall mean the copyright owner or entity authorized by	" + Environment.NewLine +
        "	      the copyright owner that is granting the License.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Legal Entity\" shall mean the union of the acting entity and all	" + Environment.NewLine +
        "	      other entities that control, are controlled by, or are under common	" + Environment.NewLine +
        "	      control with that entity. For the purposes of this definition,	" + Environment.NewLine +
        "	      \"control\" means (i) the power, direct or indirect, to cause the	" + Environment.NewLine +
        "	      direction or management of such entity, whether by contract or	" + Environment.NewLine +
        "	      otherwise, or (ii) ownership of fifty percent (50%) or more of the	" + Environment.NewLine +
        "	      outstanding shares, or (iii) beneficial ownership of such entity.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"You\" (or \"Your\") shall mean an individual or Legal Entity	" + Environment.NewLine +
        "	      exercising permissions granted by this License.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Source\" form shall mean the preferred form for making modifications,	" + Environment.NewLine +
        "	      including but not limited to software source code, documentation	" + Environment.NewLine +
        "	      source, and configuration files.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Object\" form shall mean any form resulting from mechanical	" + Environment.NewLine +
        "	      transformation or translation of a Source form, including but	" + Environment.NewLine +
        "	      not limited to compiled object code, generated documentation,	" + Environment.NewLine +
        "	      and conversions to other media types.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Work\" shall mean the work of authorship, whether in Source or	" + Environment.NewLine +
        "	      Object form, made available under the License, as indicated by a	" + Environment.NewLine +
        "	      copyright notice that is included in or attached to the work	" + Environment.NewLine +
        "	      (an example is provided in the Appendix below).	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Derivative Works\" shall mean any work, whether in Source or Object	" + Environment.NewLine +
        "	      form, that is based on (or derived from) the Work and for which the	" + Environment.NewLine +
        "	      editorial revisions, annotations, elaborations, or other modifications	" + Environment.NewLine +
        "	      represent, as a whole, an original work of authorship. For the purposes	" + Environment.NewLine +
        "	      of this License, Derivative Works shall not include works that remain	" + Environment.NewLine +
        "	      separable from, or merely link (or bind by name) to the interfaces of,	" + Environment.NewLine +
        "	      the Work and Derivative Works thereof.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Contribution\" shall mean any work of authorship, including	" + Environment.NewLine +
        "	      the original version of the Work and any modifications or additions	" + Environment.NewLine +
        "	      to that Work or Derivative Works thereof, that is intentionally	" + Environment.NewLine +
        "	      submitted to Licensor for inclusion in the Work by the copyright owner	" + Environment.NewLine +
        "	      or by an individual or Legal Entity authorized to submit on behalf of	" + Environment.NewLine +
        "	      the copyright owner. For the purposes of this definition, \"submitted\"	" + Environment.NewLine +
        "	      means any form of electronic, verbal, or written communication sent	" + Environment.NewLine +
        "	      to the Licensor or its representatives, including but not limited to	" + Environment.NewLine +
        "	      communication on electronic mailing lists, source code control systems,	" + Environment.NewLine +
        "	      and issue tracking systems that are managed by, or on behalf of, the	" + Environment.NewLine +
        "	      Licensor for the purpose of discussing and improving the Work, but	" + Environment.NewLine +
        "	      excluding communication that is conspicuously marked or otherwise	" + Environment.NewLine +
        "	      designated in writing by the copyright owner as \"Not a Contribution.\"	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      \"Contributor\" shall mean Licensor and any individual or Legal Entity	" + Environment.NewLine +
        "	      on behalf of whom a Contribution has been received by Licensor and	" + Environment.NewLine +
        "	      subsequently incorporated within the Work.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   2. Grant of Copyright License. Subject to the terms and conditions of	" + Environment.NewLine +
        "	      this License, each Contributor hereby grants to You a perpetual,	" + Environment.NewLine +
        "	      worldwide, non-exclusive, no-charge, royalty-free, irrevocable	" + Environment.NewLine +
        "	      copyright license to reproduce, prepare Derivative Works of,	" + Environment.NewLine +
        "	      publicly display, publicly perform, sublicense, and distribute the	" + Environment.NewLine +
        "	      Work and such Derivative Works in Source or Object form.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   3. Grant of Patent License. Subject to the terms and conditions of	" + Environment.NewLine +
        "	      this License, each Contributor hereby grants to You a perpetual,	" + Environment.NewLine +
        "	      worldwide, non-exclusive, no-charge, royalty-free, irrevocable	" + Environment.NewLine +
        "	      (except as stated in this section) patent license to make, have made,	" + Environment.NewLine +
        "	      use, offer to sell, sell, import, and otherwise transfer the Work,	" + Environment.NewLine +
        "	      where such license applies only to those patent claims licensable	" + Environment.NewLine +
        "	      by such Contributor that are necessarily infringed by their	" + Environment.NewLine +
        "	      Contribution(s) alone or by combination of their Contribution(s)	" + Environment.NewLine +
        "	      with the Work to which such Contribution(s) was submitted. If You	" + Environment.NewLine +
        "	      institute patent litigation against any entity (including a	" + Environment.NewLine +
        "	      cross-claim or counterclaim in a lawsuit) alleging that the Work	" + Environment.NewLine +
        "	      or a Contribution incorporated within the Work constitutes direct	" + Environment.NewLine +
        "	      or contributory patent infringement, then any patent licenses	" + Environment.NewLine +
        "	      granted to You under this License for that Work shall terminate	" + Environment.NewLine +
        "	      as of the date such litigation is filed.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   4. Redistribution. You may reproduce and distribute copies of the	" + Environment.NewLine +
        "	      Work or Derivative Works thereof in any medium, with or without	" + Environment.NewLine +
        "	      modifications, and in Source or Object form, provided that You	" + Environment.NewLine +
        "	      meet the following conditions:	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      (a) You must give any other recipients of the Work or	" + Environment.NewLine +
        "	          Derivative Works a copy of this License; and	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      (b) You must cause any modified files to carry prominent notices	" + Environment.NewLine +
        "	          stating that You changed the files; and	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      (c) You must retain, in the Source form of any Derivative Works	" + Environment.NewLine +
        "	          that You distribute, all copyright, patent, trademark, and	" + Environment.NewLine +
        "	          attribution notices from the Source form of the Work,	" + Environment.NewLine +
        "	          excluding those notices that do not pertain to any part of	" + Environment.NewLine +
        "	          the Derivative Works; and	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      (d) If the Work includes a \"NOTICE\" text file as part of its	" + Environment.NewLine +
        "	          distribution, then any Derivative Works that You distribute must	" + Environment.NewLine +
        "	          include a readable copy of the attribution notices contained	" + Environment.NewLine +
        "	          within such NOTICE file, excluding those notices that do not	" + Environment.NewLine +
        "	          pertain to any part of the Derivative Works, in at least one	" + Environment.NewLine +
        "	          of the following places: within a NOTICE text file distributed	" + Environment.NewLine +
        "	          as part of the Derivative Works; within the Source form or	" + Environment.NewLine +
        "	          documentation, if provided along with the Derivative Works; or,	" + Environment.NewLine +
        "	          within a display generated by the Derivative Works, if and	" + Environment.NewLine +
        "	          wherever such third-party notices normally appear. The contents	" + Environment.NewLine +
        "	          of the NOTICE file are for informational purposes only and	" + Environment.NewLine +
        "	          do not modify the License. You may add Your own attribution	" + Environment.NewLine +
        "	          notices within Derivative Works that You distribute, alongside	" + Environment.NewLine +
        "	          or as an addendum to the NOTICE text from the Work, provided	" + Environment.NewLine +
        "	          that such additional attribution notices cannot be construed	" + Environment.NewLine +
        "	          as modifying the License.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      You may add Your own copyright statement to Your modifications and	" + Environment.NewLine +
        "	      may provide additional or different license terms and conditions	" + Environment.NewLine +
        "	      for use, reproduction, or distribution of Your modifications, or	" + Environment.NewLine +
        "	      for any such Derivative Works as a whole, provided Your use,	" + Environment.NewLine +
        "	      reproduction, and distribution of the Work otherwise complies with	" + Environment.NewLine +
        "	      the conditions stated in this License.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   5. Submission of Contributions. Unless You explicitly state otherwise,	" + Environment.NewLine +
        "	      any Contribution intentionally submitted for inclusion in the Work	" + Environment.NewLine +
        "	      by You to the Licensor shall be under the terms and conditions of	" + Environment.NewLine +
        "	      this License, without any additional terms or conditions.	" + Environment.NewLine +
        "	      Notwithstanding the above, nothing herein shall supersede or modify	" + Environment.NewLine +
        "	      the terms of any separate license agreement you may have executed	" + Environment.NewLine +
        "	      with Licensor regarding such Contributions.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   6. Trademarks. This License does not grant permission to use the trade	" + Environment.NewLine +
        "	      names, trademarks, service marks, or product names of the Licensor,	" + Environment.NewLine +
        "	      except as required for reasonable and customary use in describing the	" + Environment.NewLine +
        "	      origin of the Work and reproducing the content of the NOTICE file.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   7. Disclaimer of Warranty. Unless required by applicable law or	" + Environment.NewLine +
        "	      agreed to in writing, Licensor provides the Work (and each	" + Environment.NewLine +
        "	      Contributor provides its Contributions) on an \"AS IS\" BASIS,	" + Environment.NewLine +
        "	      WITHOUT WARRANTIES OR CONDITIONS OF ANY KIND, either express or	" + Environment.NewLine +
        "	      implied, including, without limitation, any warranties or conditions	" + Environment.NewLine +
        "	      of TITLE, NON-INFRINGEMENT, MERCHANTABILITY, or FITNESS FOR A	" + Environment.NewLine +
        "	      PARTICULAR PURPOSE. You are solely responsible for determining the	" + Environment.NewLine +
        "	      appropriateness of using or redistributing the Work and assume any	" + Environment.NewLine +
        "	      risks associated with Your exercise of permissions under this License.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   8. Limitation of Liability. In no event and under no legal theory,	" + Environment.NewLine +
        "	      whether in tort (including negligence), contract, or otherwise,	" + Environment.NewLine +
        "	      unless required by applicable law (such as deliberate and grossly	" + Environment.NewLine +
        "	      negligent acts) or agreed to in writing, shall any Contributor be	" + Environment.NewLine +
        "	      liable to You for damages, including any direct, indirect, special,	" + Environment.NewLine +
        "	      incidental, or consequential damages of any character arising as a	" + Environment.NewLine +
        "	      result of this License or out of the use or inability to use the	" + Environment.NewLine +
        "	      Work (including but not limited to damages for loss of goodwill,	" + Environment.NewLine +
        "	      work stoppage, computer failure or malfunction, or any and all	" + Environment.NewLine +
        "	      other commercial damages or losses), even if such Contributor	" + Environment.NewLine +
        "	      has been advised of the possibility of such damages.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   9. Accepting Warranty or Additional Liability. While redistributing	" + Environment.NewLine +
        "	      the Work or Derivative Works thereof, You may choose to offer,	" + Environment.NewLine +
        "	      and charge a fee for, acceptance of support, warranty, indemnity,	" + Environment.NewLine +
        "	      or other liability obligations and/or rights consistent with this	" + Environment.NewLine +
        "	      License. However, in accepting such obligations, You may act only	" + Environment.NewLine +
        "	      on Your own behalf and on Your sole responsibility, not on behalf	" + Environment.NewLine +
        "	      of any other Contributor, and only if You agree to indemnify,	" + Environment.NewLine +
        "	      defend, and hold each Contributor harmless for any liability	" + Environment.NewLine +
        "	      incurred by, or claims asserted against, such Contributor by reason	" + Environment.NewLine +
        "	      of your accepting any such warranty or additional liability.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   END OF TERMS AND CONDITIONS	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   APPENDIX: How to apply the Apache License to your work.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	      To apply the Apache License to your work, attach the following	" + Environment.NewLine +
        "	      boilerplate notice, with the fields enclosed by brackets \"[]\"	" + Environment.NewLine +
        "	      replaced with your own identifying information. (Don't include	" + Environment.NewLine +
        "	      the brackets!)  The text should be enclosed in the appropriate	" + Environment.NewLine +
        "	      comment syntax for the file format. We also recommend that a	" + Environment.NewLine +
        "	      file or class name and description of purpose be included on the	" + Environment.NewLine +
        "	      same \"printed page\" as the copyright notice for easier	" + Environment.NewLine +
        "	      identification within third-party archives.	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   Copyright [yyyy] [name of copyright owner]	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   Licensed under the Apache License, Version 2.0 (the \"License\");	" + Environment.NewLine +
        "	   you may not use this file except in compliance with the License.	" + Environment.NewLine +
        "	   You may obtain a copy of the License at	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	       http://www.apache.org/licenses/LICENSE-2.0	" + Environment.NewLine +
        "		" + Environment.NewLine +
        "	   Unless required by applicable law or agreed to in writing, software	" + Environment.NewLine +
        "	   distributed under the License is distributed on an \"AS IS\" BASIS,	" + Environment.NewLine +
        "	   WITHOUT WARRANTIES OR CONDITIONS OF ANY KIND, either express or implied.	" + Environment.NewLine +
        "	   See the License for the specific language governing permissions and	" + Environment.NewLine +
        "	   limitations under the License.	";
    }
}
