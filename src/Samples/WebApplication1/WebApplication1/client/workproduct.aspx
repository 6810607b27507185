<%@ Page Title="Work product" Language="C#" MasterPageFile="~/client/master.Master" AutoEventWireup="true" CodeBehind="workproduct.aspx.cs" Inherits="WebApplication1.workproduct" %>
<%@ Register Assembly="Syncfusion.EJ.Web" Namespace="Syncfusion.JavaScript.Web" TagPrefix="ej" %>

<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true">
    </asp:ScriptManager>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <ej:Grid ID="ProductGrid" runat="server" OnServerEditRow="EditEvents_ServerEditRow" OnServerAddRow="EditEvents_ServerAddRow" OnServerDeleteRow="EditEvents_ServerDeleteRow">
            </ej:Grid>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <ej:Grid ID="MaterialGrid" runat="server" OnServerEditRow="EditMaterial_ServerEditRow" OnServerAddRow="EditMaterial_ServerAddRow" OnServerDeleteRow="EditMaterial_ServerDeleteRow">
            </ej:Grid>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
