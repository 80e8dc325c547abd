/*
 * Entity row for one article in the C_COFAWIN table. article is the only non-nullable column;
 * every other property is a nullable int, nullable double, nullable DateTime or string, so a fresh
 * instance has article 0 and everything else null. The property names are the column names as they
 * stand, and the prod context exposes the rows through its C_COFAWIN set.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN
    {
        /// <summary>
        /// article defaults to 0 on a new instance, so an unset article cannot be told apart from a
        /// real 0.
        /// </summary>
        public int article { get; set; }
        public Nullable<int> medicamento { get; set; }
        public string name { get; set; }
        public Nullable<int> P_V__Cartonaje { get; set; }
        public Nullable<int> P_V__Fase_Inic_ { get; set; }
        public Nullable<int> Pagina_Cdigos { get; set; }
        public Nullable<int> Es_Suelt_o_Multip { get; set; }
        /// <summary>
        /// These double columns meet nullable decimals on PRODUCTOS; an explicit (decimal) cast of
        /// a double throws OverflowException for NaN, infinity or a magnitude beyond the decimal
        /// range.
        /// </summary>
        public Nullable<double> PVP_col_Cartonaje { get; set; }
        public Nullable<System.DateTime> Fecha_Alta { get; set; }
        public Nullable<int> Tipo_PVP__IVA { get; set; }
        public Nullable<double> P_V__Medio_Refer_ { get; set; }
        public Nullable<double> PVP_Iva_col__Actual { get; set; }
        /// <summary>
        /// Nullable ints like this one can be null or a number: == against a number gives false for
        /// null instead of throwing, while reading .Value on null throws InvalidOperationException.
        /// </summary>
        public Nullable<int> Pedible__1_no_2_si { get; set; }
        public Nullable<int> N_Unidades_PLV_Dispe { get; set; }
        public Nullable<double> PVP_bruto_col__Act_ { get; set; }
        public Nullable<double> PVP_neto_col__Actu { get; set; }
        public Nullable<double> MSRP_Ext__Cartonaje { get; set; }
        public Nullable<int> P_V__Fase_Inic_2 { get; set; }
        public Nullable<int> Stock_min_1_Bis_2 { get; set; }
        public Nullable<int> Sit_Ventas_Ant__182 { get; set; }
        public Nullable<double> PVP_IVA__Col_Ant__88 { get; set; }
        public Nullable<int> Sit_Ventas_Ant__183 { get; set; }
        public Nullable<int> Pag_Cod__Medio { get; set; }
        public Nullable<double> EImp_Ciget_ { get; set; }
        public Nullable<int> Numero_receta { get; set; }
        /// <summary>
        /// The eighteen P_vp columns form nine numbered pairs, each with a con_Imp_Ci and a
        /// sin_Imp_Ci variant, so code that walks them by number builds both names for each index
        /// from 1 to 9.
        /// </summary>
        public Nullable<double> P_vp_1_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_1_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_2_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_2_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_3_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_3_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_4_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_4_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_5_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_5_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_6_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_6_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_7_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_7_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_8_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_8_sin_Imp_Ci { get; set; }
        public Nullable<double> P_vp_9_con_Imp_Ci { get; set; }
        public Nullable<double> P_vp_9_sin_Imp_Ci { get; set; }
        public Nullable<int> Volumen_Impoet___1_3 { get; set; }
        public Nullable<int> Cols_Forma_Invertida { get; set; }
        public Nullable<int> N_Cartones_linea_PLV { get; set; }
        public Nullable<int> N_Cartones_Capa_Ext { get; set; }
        public Nullable<int> N_Capas_Ext { get; set; }
        /// <summary>
        /// The four Referencia columns are strings, each of which may be null or empty on its own.
        /// </summary>
        public string Referencia_1 { get; set; }
        public string Referencia_2 { get; set; }
        public string Referencia_3 { get; set; }
        public string Referencia_4 { get; set; }
        public Nullable<int> N_Niveles_totales_pla { get; set; }
        public Nullable<int> N_Niveles_PLV_col { get; set; }
        public Nullable<int> Vendible__1_no_2_si { get; set; }
        public Nullable<double> Cte_Iva_Preven_en_la_far { get; set; }
        public Nullable<int> Internet__1_NO_2_SI_ { get; set; }
        public Nullable<int> N_Versions { get; set; }
        public Nullable<int> Prod_para_Anlasis__1_No_2_Si_ { get; set; }
        public Nullable<int> Prod_Hospital__1_No_2_Si { get; set; }
        public string Medio_Hospital { get; set; }
        public Nullable<int> Stock_min_1_Bis_2_B { get; set; }
        public Nullable<int> Visado__1_No_2_Si { get; set; }
        public Nullable<int> Habitual { get; set; }
        public Nullable<int> Ab_dores_Externo { get; set; }
    }
}
